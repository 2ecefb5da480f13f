// Stand-in for UnityEngine.NavMeshAgent and NavMeshObstacle: no navigation mesh is here, so an agent
// goes straight toward its destination at its speed each frame, turning to face the way it goes.
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        [SerializeField] float m_Speed = 3.5f;
        [SerializeField] float m_StoppingDistance;

        Vector3 target;
        bool hasTarget;
        bool moving;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float stoppingDistance { get { return m_StoppingDistance; } set { m_StoppingDistance = value; } }

        public Vector3 destination
        {
            get { return hasTarget ? target : transform.position; }
            set { SetDestination(value); }
        }

        public float remainingDistance { get { return hasTarget ? Vector3.Distance(transform.position, target) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            this.target = target;
            hasTarget = true;
            moving = true;
            return true;
        }

        void Update()
        {
            if (!moving) return;
            Vector3 pos = transform.position;
            Vector3 to = target - pos;
            float dist = to.magnitude;
            if (dist <= m_StoppingDistance)
            {
                moving = false;
                return;
            }
            // There is no acceleration or angular speed: the agent moves at full speed from its
            // first frame and faces its heading at once, where Unity ramps speed up and turns at a
            // limited rate.
            float step = m_Speed * Time.deltaTime;
            transform.position = step >= dist - m_StoppingDistance ? pos + to / dist * (dist - m_StoppingDistance) : pos + to / dist * step;
            Vector3 flat = new Vector3(to.x, 0f, to.z);
            if (flat.sqrMagnitude > 1E-06f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
    }
}
