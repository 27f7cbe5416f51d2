// Stand-in for the Unity engine: navigation agents that walk straight over the ground, with no obstacles.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathInvalid }

    public class NavMeshPath
    {
        internal Vector3[] points = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public class NavMeshObstacle : Behaviour { }

    public class NavMeshAgent : Behaviour
    {
        Vector3 dest;
        bool hasPath;

        public float speed { get; set; } = 3.5f;

        // A copy of the current path: straight from the agent to its destination.
        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath();
                if (hasPath) { p.points = new[] { transform.position, dest }; p.status = NavMeshPathStatus.PathComplete; }
                return p;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            dest = target;
            hasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.points = new[] { transform.position, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public bool SetPath(NavMeshPath path) =>
            path.status != NavMeshPathStatus.PathInvalid && path.points.Length > 0 && SetDestination(path.points[path.points.Length - 1]);

        // Each frame: straight toward the destination in x and z (the height is kept), facing the way it goes.
        internal void Move(float dt)
        {
            if (!isActiveAndEnabled || !go.InScene) { hasPath = false; return; }
            if (!hasPath) return;
            Vector3 pos = transform.position;
            var delta = new Vector3(dest.x - pos.x, 0, dest.z - pos.z);
            float dist = delta.magnitude, step = speed * dt;
            if (dist < 1e-5f) return;
            transform.position = dist <= step ? new Vector3(dest.x, pos.y, dest.z) : pos + delta / dist * step;
            transform.rotation = Quaternion.LookRotation(delta);
        }
    }
}
