using UnityEngine;

/// <summary>
/// A compass whose needle turns with the heading of the main camera.
/// </summary>
public class Compass : MonoBehaviour
{
    public Transform needle;

    void Update()
    {
        needle.rotation = Quaternion.Euler(0f, 0f, Camera.main.transform.rotation.eulerAngles.y);
    }
}
