/*
 * Pulls a grabbed object toward a target and throws it on release. StartDrag records the grab
 * point and runs the Fly coroutine while grabbed is true. Fly accelerates the Rigidbody toward the
 * target, then, within 1 unit, parents it there as kinematic and tracks its pose each frame.
 * StopDrag clears grabbed, which lets Fly restore the parent and, if the target was reached, apply
 * a throw velocity and raise onThrowed.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ThrowableObject : ObjectPositionResetter, Clickable
{
    /// <summary>
    /// Starting with an empty handler lets onThrowed() be invoked without a null check.
    /// </summary>
    public event Action onThrowed = ()=>{ };
    public bool grabbed { get; protected set; }

    private Rigidbody body;

    private Transform prevParent;
    private Vector3 prevPosition;
    private Quaternion prevRotation;
    /// <summary>
    /// Stored in local space, so GetCenter follows the grab point as the object moves and rotates.
    /// </summary>
    private Vector3 grabPoint;

    [SerializeField]
    private bool activeInHut = false;
    [SerializeField]
    private bool setManualPosition = false;
    [SerializeField]
    private Vector3 manualPosition;
    [SerializeField]
    private Vector3 manualRotation;

    private void Awake()
    {
        body = GetComponent<Rigidbody>();
    }

    public void StartDrag(Transform target, Vector3 grabPoint, GameObject laserPointer)
    {
        grabbed = true;
        // Converted to local space here so Fly measures distance from the grabbed spot rather than
        // the pivot.
        this.grabPoint = transform.InverseTransformPoint(grabPoint);
        StartCoroutine(Fly(target, laserPointer));
    }

    public void StopDrag()
    {
        grabbed = false;
    }

    private IEnumerator Fly(Transform target, GameObject laserPointer)
    {
        var reachedDestination = false;
        prevParent = transform.parent;
        float grabTimer = 0;
        while (grabbed)
        {
            Vector3 dir;
            if(setManualPosition)
            {
                dir = (target.position + manualPosition) - GetCenter();
            }
            else
            {
                dir = target.position - GetCenter();
            }
            
            // grabTimer grows by deltaTime and then by 1% each frame, so the chase speed of 100 ×
            // grabTimer keeps ramping up. The clamp limits speed to what covers the remaining
            // distance in one physics step: 2 units with fixedDeltaTime 0.02 caps it at 100 u/s.
            if (dir.magnitude > 1f && !reachedDestination)
            {
                grabTimer += Time.deltaTime;
                grabTimer *= 1.01f;
                dir = Vector3.ClampMagnitude(dir.normalized * 100f * grabTimer, dir.magnitude / Time.fixedDeltaTime);
                body.velocity = dir;
            }
            else
            {
                // Runs once on arrival: the laser hides, the object becomes a kinematic child of
                // the target, and with setManualPosition the manual local pose replaces where it
                // landed.
                if (!reachedDestination)
                {
                    laserPointer.SetActive(false);
                    reachedDestination = true;
                    transform.parent = target;
                    body.isKinematic = true;
                    if(setManualPosition)
                    {
                        transform.localPosition = manualPosition;
                        transform.localRotation = Quaternion.Euler(manualRotation);
                    }
                }
                // Recorded every held frame after arrival, so release can derive motion from the
                // last frame.
                prevPosition = GetCenter();
                prevRotation = transform.rotation;
            }
            yield return null;
        }
        laserPointer.SetActive(true);
        body.isKinematic = false;
        transform.parent = prevParent;
        // Released before arriving, the object keeps its chase velocity and onThrowed is not
        // raised.
        if (reachedDestination)
        {
            // Displacement since the last recorded frame divided by deltaTime, clamped to avoid
            // dividing by zero; moving 0.1 in 0.02 s gives 5 u/s.
            body.velocity = (GetCenter() - prevPosition) / 
                Mathf.Clamp(Time.deltaTime, 0.000001f, 1f);
            Vector3 prevDir = (prevRotation * Vector3.forward).normalized;
            Vector3 curDir = (transform.rotation * Vector3.forward).normalized;
            // The cross product of old and new forward vectors gives the spin axis, and its length
            // approximates the turned angle in radians. Twist about the forward axis itself is not
            // captured.
            Vector3 velDir = Vector3.Cross(prevDir, curDir);
            body.angularVelocity = velDir / Mathf.Clamp(Time.deltaTime, 0.000001f, 1f);
            onThrowed();
        }
    }

    private Vector3 GetCenter()
    {
        return transform.TransformPoint(grabPoint);
    }

    public void Clicked(RaycastHit hit)
    {

    }

    /// <summary>
    /// Hidden while the local player is in the hut unless activeInHut is set, and hidden when a
    /// DisableInVR component reports inactive. Otherwise the object is activated before the base
    /// reset runs.
    /// </summary>
    public override void ResetPosition()
    {
        if (Configure.Instance.CurrentLevel.LocalPlayer.IsInHut && !activeInHut)
        {
            gameObject.SetActive(false);
            return;
        }

        var disableInVr = GetComponent<DisableInVR>();
        if (disableInVr && !disableInVr.IsActive)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        base.ResetPosition();
    }
}
