// Stand-in for UnityEngine.Light: keeps its shadow setting (nothing is lit).
namespace UnityEngine
{
    public class Light : Behaviour
    {
        [SerializeField] LightShadows m_Shadows;

        public LightShadows shadows { get { return m_Shadows; } set { m_Shadows = value; } }
    }
}
