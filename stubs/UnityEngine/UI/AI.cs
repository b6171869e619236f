// Stand-in for UnityEngine.AI: a NavMeshAgent that walks its transform straight to the destination, NavMeshObstacle, NavMesh sampling on an open plane.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // The whole plane is walkable, so the asked position itself is the hit.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true };
            return true;
        }
    }

    public sealed class NavMeshObstacle : Behaviour
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public class NavMeshAgent : MonoBehaviour
    {
        Vector3 destination;
        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public bool hasPath { get; private set; }
        public bool pathPending { get { return false; } }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public Vector3 velocity { get; private set; }
        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, destination) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        void Update()
        {
            if (!hasPath || isStopped || !updatePosition)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 from = transform.position;
            // Moves at full speed in a straight line and stops exactly on the destination, so
            // stoppingDistance and updateRotation have no effect, unlike Unity's agent, which
            // accelerates, turns and follows a path around obstacles.
            Vector3 to = Vector3.MoveTowards(from, destination, speed * Time.deltaTime);
            transform.position = to;
            velocity = Time.deltaTime > 0f ? (to - from) / Time.deltaTime : Vector3.zero;
        }
    }
}
