// Stand-in for the Unity engine, not Unity itself: no navmesh, the agent walks straight toward
// its destination on its own height.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private bool m_hasPath;

        public float speed = 3.5f;

        public Vector3 destination { get; private set; }

        /// <summary>0 before any destination, as in Unity.</summary>
        public float remainingDistance => m_hasPath ? Flat(destination - transform.position).magnitude : 0.0f;

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            destination = target;
            m_hasPath = true;
            return true;
        }

        internal void Step(float deltaTime)
        {
            var offset = Flat(destination - transform.position);
            if (m_hasPath)
            {
                transform.position += offset.magnitude <= speed * deltaTime ? offset : offset.normalized * speed * deltaTime;
            }
        }

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
    }
}
