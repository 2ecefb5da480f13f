/*
 * Base class for script-side controllers, each wrapping the LSharpBehavior passed to its
 * constructor. It forwards gameObject, transform, component lookups and coroutine calls to that
 * behavior. Every forwarding member dereferences mBehavior, so a derived controller needs a
 * behavior before these members are used. The task helpers hand routines to TaskHelper with the
 * behavior as host.
 */
using System.Collections;
using UnityEngine;

namespace Base
{
    public abstract class LMonoBehaviour
    {
        /// <summary>
        /// Leaves mBehavior null, so the forwarding members cannot be used until it is set.
        /// </summary>
        protected LMonoBehaviour()
        {
        }

        protected LMonoBehaviour(LSharpBehavior behavior)
        {
            mBehavior = behavior;
        }

        public LSharpBehavior Behavior
        {
            get { return mBehavior; }
        }

        public virtual void OnDestroy()
        {
        }

        public GameObject gameObject
        {
            get { return mBehavior.gameObject; }
        }

        public Transform transform
        {
            get { return mBehavior.transform; }
        }

        public new Coroutine StartCoroutine(IEnumerator routine)
        {
            return mBehavior.StartCoroutine_Auto(routine);
        }

        public new void StopCoroutine(IEnumerator routine)
        {
            mBehavior.StopCoroutine(routine);
        }

        public new void StopCoroutine(Coroutine routine)
        {
            // A null coroutine handle is ignored instead of being passed to Unity.
            if (routine != null)
            {
                mBehavior.StopCoroutine(routine);
            }
        }

        public new void StopAllCoroutines()
        {
            mBehavior.StopAllCoroutines();
        }

        public T GetComponent<T>()
            where T : Component
        {
            return mBehavior.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return mBehavior.GetComponents<T>();
        }

        /// <summary>
        /// Destroy defers removal to the end of the current frame, while DestroyImmediate removes
        /// the object at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Object.Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Object.DestroyImmediate(obj);
        }

        public T GetComponentInChildren<T>()
            where T : Component
        {
            return mBehavior.GetComponentInChildren<T>();
        }

        public Task CreateTask(IEnumerator routine)
        {
            return TaskHelper.CreateTask(mBehavior, routine);
        }

        /// <summary>
        /// Wraps a TimeTask built from the delay, interval and callback in a task hosted by this
        /// behavior.
        /// </summary>
        public Task CreateTimeTask(float delay, float interval, System.Func<bool> callback)
        {
            return TaskHelper.CreateTask(mBehavior, TimeTask.Create(delay, interval, callback));
        }

        public Task CreateTimeTask<T>(float delay, float interval, System.Func<T, bool> callback, T arg)
        {
            return TaskHelper.CreateTask(mBehavior, TimeTask<T>.Create(delay, interval, callback, arg));
        }

        protected LSharpBehavior mBehavior;

    }
}
