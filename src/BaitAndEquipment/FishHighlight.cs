using UnityEngine;

namespace BaitAndEquipment
{
    /// <summary>
    /// A caught fish that the player can take in hand and look at; it moves its body.
    /// </summary>
    public class FishHighlight : MonoBehaviour, Clickable
    {
        Rigidbody body;

        void Awake()
        {
            body = GetComponent<Rigidbody>();
        }

        public float drag { get { return body.drag; } set { body.drag = value; } }

        public Vector3 velocity { get { return body.velocity; } set { body.velocity = value; } }

        public void MovePosition(Vector3 position)
        {
            body.MovePosition(position);
        }

        public void Clicked(RaycastHit hit)
        {
        }
    }
}
