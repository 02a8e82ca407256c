/*
 * Each click adds an instant velocity change of force along world forward and a random yaw torque
 * between -50 and 50.
 */
using UnityEngine;

public class ClickableJig : MonoBehaviour, Clickable
{
    public float force;

    public void Clicked(RaycastHit hit)
    {
        var rigid = GetComponent<Rigidbody>();
        rigid.AddForce(Vector3.forward * force, ForceMode.VelocityChange);
        rigid.AddTorque(new Vector3(0, Random.value * 100f - 50f, 0));
    }
}
