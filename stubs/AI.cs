// Plain stand-in for the Unity engine's navigation (UnityEngine.AI). There is no baked nav mesh:
// every point is on it, and an agent walks straight to its destination at its speed.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        bool hasPath;

        public float speed = 3.5f;
        public Vector3 destination { get; private set; }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasPath = false;
            return true;
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        internal override void Tick()
        {
            Vector3 way = destination - transform.position;
            float step = speed * Time.deltaTime;
            if (hasPath)
            { transform.position = way.magnitude <= step ? destination : transform.position + way.normalized * step; }
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }
}
