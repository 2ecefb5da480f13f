// Stand-in for UnityEngine.AudioClip: a sound's name and length; a placeholder (no sound file here) is silent and empty.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] float m_Length;

        public float length { get { return m_Length; } }
    }
}
