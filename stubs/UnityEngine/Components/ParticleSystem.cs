// Stand-in for UnityEngine.ParticleSystem: keeps its start size (no particles are simulated).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] float m_StartSize = 1f;

        public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
    }
}
