// Stand-in for UnityEngine.Material and Shader: a material keeps its shader, colour and main texture with its offset; nothing is drawn.
namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Texture m_MainTex;
        [SerializeField] Vector2 m_MainTexOffset;
        [SerializeField] int m_CustomRenderQueue = -1;

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_Color = source.m_Color;
            m_MainTex = source.m_MainTex;
            m_MainTexOffset = source.m_MainTexOffset;
            m_CustomRenderQueue = source.m_CustomRenderQueue;
            name = source.name;
        }

        Material()
        {
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Texture mainTexture { get { return m_MainTex; } set { m_MainTex = value; } }
        public Vector2 mainTextureOffset { get { return m_MainTexOffset; } set { m_MainTexOffset = value; } }

        // Until set, the shader's queue: shaders are not here, so the opaque-geometry one (2000).
        public int renderQueue
        {
            get { return m_CustomRenderQueue >= 0 ? m_CustomRenderQueue : 2000; }
            set { m_CustomRenderQueue = value; }
        }
    }

    public sealed class Shader : Object
    {
    }
}
