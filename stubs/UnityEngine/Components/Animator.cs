// Stand-in for UnityEngine.Animator: keeps its playback speed (no state machine is run).
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] float m_Speed = 1f;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
    }
}
