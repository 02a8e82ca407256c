using UnityEngine;

/// <summary>
/// An object that can be put back, at rest, where it was at the start.
/// </summary>
public class ObjectPositionResetter : MonoBehaviour
{
    Vector3 startPosition;
    Quaternion startRotation;

    void Start()
    {
        startPosition = transform.position;
        startRotation = transform.rotation;
    }

    public virtual void ResetPosition()
    {
        transform.position = startPosition;
        transform.rotation = startRotation;
        Rigidbody body = GetComponent<Rigidbody>();
        if (body)
        {
            body.velocity = Vector3.zero;
            body.angularVelocity = Vector3.zero;
        }
    }
}
