using UnityEngine;

/// <summary>
/// Shows a screen or popup in VR, over the VR menu background unless useMenuBG is off.
/// </summary>
public class ScreenToVR : MonoBehaviour
{
    public bool useMenuBG = true;
}
