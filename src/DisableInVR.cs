using UnityEngine;

/// <summary>
/// Marks an object that is left out in VR.
/// </summary>
public class DisableInVR : MonoBehaviour
{
    public bool IsActive => !Configure.Instance.VR;
}
