/*
 * Gives each derived controller type a static Instance that its constructor sets and OnDestroy
 * clears. A second construction logs an error but still replaces Instance with the newer object.
 */
using UnityEngine;

namespace Base
{
    public abstract class LSingleton<T>: LMonoBehaviour
        where T : LSingleton<T>
    {
        public static T Instance
        {
            get;
            protected set;
        }

        protected LSingleton(LSharpBehavior behavior)
            : base(behavior)
        {
            if (Instance != null)
            {
                BJDebug.LogError(string.Format("{0} Constructor twice", typeof(T).Name));
            }
            Instance = (T)this;
        }

        public override void OnDestroy()
        {
            Instance = null;
        }
    }
}
