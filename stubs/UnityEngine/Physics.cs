// Stand-in of the Unity engine: physics (nothing is simulated; rays hit box colliders) and layers.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Transform transform { get; set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // The nearest box collider of an active object that the ray enters within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                Transform t = box.transform;
                Vector3 origin = t.InverseTransformPoint(ray.origin) - box.center, direction = t.InverseTransformPoint(ray.origin + ray.direction) - t.InverseTransformPoint(ray.origin);
                float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z }, half = { box.size.x / 2, box.size.y / 2, box.size.z / 2 };
                float near = 0f, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (d[i] == 0f)
                    {
                        if (o[i] < -half[i] || o[i] > half[i]) near = float.MaxValue;
                        continue;
                    }
                    float a = (-half[i] - o[i]) / d[i], b = (half[i] - o[i]) / d[i];
                    near = Mathf.Max(near, Mathf.Min(a, b));
                    far = Mathf.Min(far, Mathf.Max(a, b));
                }
                if (near > far) continue;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, transform = t };
                maxDistance = near;
            }
            return hitInfo.transform != null;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float drag { get; set; }

        // With no simulation the body is there at once.
        public void MovePosition(Vector3 position) { transform.position = position; }

        // Only the instant change acts here; forces over time need the simulation, which the stand-in has not.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.VelocityChange) velocity += force;
        }

        public void AddTorque(Vector3 torque) { }
    }

    public class BoxCollider : Component
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0, ["UI"] = 5 };

        // Built-in "Default" and "UI"; every other name gets the next user layer from 8 up.
        public static int NameToLayer(string layerName)
        {
            if (!layers.TryGetValue(layerName, out int layer))
                layers[layerName] = layer = layers.Count + 6;
            return layer;
        }
    }
}
