using UnityEngine;

/// <summary>
/// The controls beside the jig while it hangs before the camera; they hide when it goes down.
/// </summary>
public class JigControls : MonoBehaviour
{
    public void PutDown()
    {
        gameObject.SetActive(false);
    }
}
