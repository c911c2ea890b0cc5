// Stand-in for Unity's navigation (UnityEngine.AI and the NavMeshSurface component), plain: an
// enabled agent with a destination moves its object straight toward it at its speed.
using UnityEngine;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public float angularSpeed = 120;
        public Vector3 destination;
        public bool isOnNavMesh => true;

        Vector3 Remaining { get { var d = destination - transform.position; d.y = 0; return hasPath ? d : Vector3.zero; } }
        public float remainingDistance => Remaining.magnitude;

        bool hasPath;

        public bool SetDestination(Vector3 target) { destination = target; hasPath = true; return true; }

        void Update()
        {
            if (!hasPath) return;
            var left = Remaining;
            if (left.magnitude <= stoppingDistance) return;
            float step = speed * Time.deltaTime;
            transform.position += step >= left.magnitude ? left : left.normalized * step;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }

    public class NavMeshSurface : Behaviour
    {
        public void BuildNavMesh() { }
    }
}
