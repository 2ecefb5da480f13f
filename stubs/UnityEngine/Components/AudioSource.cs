// Stand-in for UnityEngine.AudioSource: keeps its clip and settings; nothing sounds, but a played clip
// counts as playing for its length (in unscaled time), or until stopped if it loops.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_SpatialBlend;

        readonly Dictionary<AudioSourceCurveType, AnimationCurve> curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
        bool playing;
        float startTime;

        public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = Mathf.Clamp01(value); } }

        public bool isPlaying
        {
            get
            {
                if (!playing || m_audioClip == null) return false;
                if (m_Loop) return true;
                return Time.unscaledTime - startTime < m_audioClip.length;
            }
        }

        public void Play()
        {
            // A disabled or inactive source returns here without a word, where Unity also logs a
            // warning that a disabled audio source cannot play.
            if (!isActiveAndEnabled) return;
            playing = true;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>
        /// The curve is only stored here; Unity uses such curves to shape the sound by distance,
        /// but nothing sounds here.
        /// </summary>
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve)
        {
            curves[type] = curve;
        }

        void OnDisable()
        {
            playing = false;
        }
    }
}
