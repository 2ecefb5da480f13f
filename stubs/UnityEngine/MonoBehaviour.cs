// Stands in for UnityEngine.MonoBehaviour: coroutines and Invoke, run by the frame loop (Frames).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;


        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + name); return null; }
            IEnumerator routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return StartCoroutine(routine, methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObject != null && !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            Frames.StartRoutine(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { Frames.StopRoutines(this, r => r.routine == routine); }
        public void StopCoroutine(string methodName) { Frames.StopRoutines(this, r => r.methodName == methodName); }
        public void StopAllCoroutines() { Frames.StopRoutines(this, r => true); }

        // Invoke: the named method after time seconds (of Time.time), then every repeatRate seconds if repeating.
        public void Invoke(string methodName, float time) { Frames.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Frames.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Frames.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { Frames.CancelInvokes(this, methodName); }

        // Deactivating the object stops its coroutines, as in Unity.
        internal override void Deactivate()
        {
            base.Deactivate();
            StopAllCoroutines();
        }

    }
}
