using UnityEngine;

/// <summary>
/// The camera's image effect that draws the storm's fog through its material.
/// </summary>
public class StormPostProcessEffect : MonoBehaviour
{
    public Material mat;
}
