// Stand-in for UnityEngine.Animation and AnimationState: legacy clips played by name. No pose is sampled;
// each playing state's time runs with the frame loop, so isPlaying, IsPlaying and the wrap modes behave as callers wait on them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Animation;
        [SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
        [SerializeField] bool m_PlayAutomatically = true;
        [SerializeField] WrapMode m_WrapMode;
        /// <summary>
        /// Culling type is only stored here, so animations advance every frame whatever it says,
        /// where Unity can stop advancing ones whose renderers are off screen.
        /// </summary>
        [SerializeField] AnimationCullingType m_CullingType;

        List<AnimationState> states;
        AnimationClip[] statesOf;
        readonly Queue<string> queued = new Queue<string>();

        // The states of the clips, made on first use and again when the clip list is replaced (views, Instantiate).
        List<AnimationState> States
        {
            get
            {
                if (states == null || statesOf != m_Animations)
                {
                    states = new List<AnimationState>();
                    statesOf = m_Animations;
                    foreach (AnimationClip c in m_Animations)
                        if (c != null && Find(states, c.name) == null) states.Add(new AnimationState(this, c));
                }
                if (m_Animation != null && Find(states, m_Animation.name) == null) states.Add(new AnimationState(this, m_Animation));
                return states;
            }
        }

        static AnimationState Find(List<AnimationState> list, string name)
        {
            foreach (AnimationState s in list)
                if (s.name == name) return s;
            return null;
        }

        public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; } }
        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public AnimationCullingType cullingType { get { return m_CullingType; } set { m_CullingType = value; } }

        public AnimationState this[string name]
        {
            get
            {
                return Find(States, name);
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States)
                    if (s.enabled) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s == null ? null : s.clip;
        }

        public bool Play()
        {
            return m_Animation != null && Play(m_Animation.name);
        }

        // Starts the state where its time stands (a playing state is not rewound) and stops the others.
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            if (gameObject == null || !gameObject.activeInHierarchy) return false;
            queued.Clear();
            foreach (AnimationState other in States)
                if (other != s) other.Rewind();
            s.enabled = true;
            s.weight = 1f;
            return true;
        }

        // No poses to blend: the others stop at once.
        public void CrossFade(string animation)
        {
            Play(animation);
        }

        /// <summary>
        /// fadeLength is ignored and the weight is set to targetWeight at once, where Unity moves
        /// the weight there over fadeLength seconds.
        /// </summary>
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            AnimationState s = this[animation];
            if (s == null || gameObject == null || !gameObject.activeInHierarchy) return;
            s.enabled = true;
            s.weight = targetWeight;
        }

        // Plays once the others have finished.
        public AnimationState PlayQueued(string animation)
        {
            AnimationState s = this[animation];
            if (s == null) return null;
            if (isPlaying) queued.Enqueue(animation);
            else Play(animation);
            return s;
        }

        public void Stop()
        {
            queued.Clear();
            foreach (AnimationState s in States) s.Rewind();
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null) s.Rewind();
        }

        public IEnumerator GetEnumerator()
        {
            return States.ToArray().GetEnumerator();
        }

        void OnEnable()
        {
            if (m_PlayAutomatically && !isPlaying) Play();
        }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState s in States)
                if (s.enabled) s.Advance(dt);
            if (queued.Count > 0 && !isPlaying) Play(queued.Dequeue());
        }

        internal WrapMode WrapOf(AnimationState s)
        {
            if (s.wrapMode != WrapMode.Default) return s.wrapMode;
            if (m_WrapMode != WrapMode.Default) return m_WrapMode;
            if (s.clip.wrapMode != WrapMode.Default) return s.clip.wrapMode;
            return WrapMode.Once;
        }
    }

    public class AnimationState
    {
        readonly Animation owner;

        internal AnimationState(Animation owner, AnimationClip clip)
        {
            this.owner = owner;
            this.clip = clip;
            name = clip.name;
            speed = 1f;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal void Rewind()
        {
            enabled = false;
            time = 0f;
        }

        // Once (and Clamp) ends and rewinds at the clip's end (its start when played backwards);
        // Loop, PingPong and ClampForever go on until stopped.
        internal void Advance(float dt)
        {
            time += dt * speed;
            WrapMode mode = owner.WrapOf(this);
            if (mode == WrapMode.Once && (speed >= 0f ? time >= length : time <= 0f)) Rewind();
        }
    }
}
