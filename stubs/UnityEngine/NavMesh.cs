// Stand-in of the Unity engine: navigation. The whole world is walkable: a path is the straight
// line to the destination, which the agent walks at its speed each frame.
namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Always succeeds at the source point and ignores maxDistance and areaMask; Unity
            // returns false when no NavMesh lies within range.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public int areaMask { get; set; } = -1;
        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public Vector3 destination { get; private set; }
        public bool hasPath { get; private set; }
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public bool isOnNavMesh => enabled;
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, destination) : 0f;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return hasPath = enabled;
        }

        void OnDisable() { hasPath = false; }

        void Update()
        {
            if (!hasPath) return;
            Vector3 step = destination - transform.position;
            float move = speed * Time.deltaTime;
            // Moves at full speed right onto the destination and ignores stoppingDistance, unlike
            // Unity's agent.
            transform.position = step.magnitude <= move ? destination : transform.position + step.normalized * move;
        }
    }

    public class NavMeshObstacle : Behaviour { }
}
