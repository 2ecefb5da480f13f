// Stand-in for UnityEngine.Renderer and its kinds (mesh, skinned mesh, sprite): they keep their materials and
// settings; nothing is drawn. As in the engine, reading material gives this renderer its own copy of the shared one.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] int m_SortingOrder;
        [SerializeField] bool m_ReceiveShadows = true;
        [SerializeField] Rendering.ShadowCastingMode m_CastShadows = Rendering.ShadowCastingMode.On;

        bool[] instanced = new bool[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }
        public Rendering.ShadowCastingMode shadowCastingMode { get { return m_CastShadows; } set { m_CastShadows = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                Flags()[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = (Material[])value.Clone();
                instanced = new bool[m_Materials.Length];
            }
        }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                Instance(0);
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        bool[] Flags()
        {
            if (instanced.Length != m_Materials.Length) System.Array.Resize(ref instanced, m_Materials.Length);
            return instanced;
        }

        // The first read of a slot swaps the shared material for a copy of its own.
        void Instance(int i)
        {
            if (Flags()[i] || m_Materials[i] == null) return;
            m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            instanced[i] = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Transform[] m_Bones = new Transform[0];
        [SerializeField] bool m_UpdateWhenOffscreen;

        public Transform[] bones { get { return m_Bones; } set { m_Bones = value; } }
        public bool updateWhenOffscreen { get { return m_UpdateWhenOffscreen; } set { m_UpdateWhenOffscreen = value; } }
        // Set by the mesh-baking plug-in stand-in from the bones' positions.
        public Bounds localBounds { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }
}
