// Stand-in for UnityEngine.AnimationClip: a clip's name, length and wrap mode (no curves).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // The art is not here: a placeholder clip lasts one second, so waits on its length go on.
        [SerializeField] float m_Length = 1f;

        public float length { get { return m_Length; } }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
    }
}
