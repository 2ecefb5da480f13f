// Stands in for Unity's yield instructions: YieldInstruction, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, Coroutine, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Polled once a frame (it is itself the enumerator that the coroutine runs) until keepWaiting is false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float progressValue;
        internal bool done;

        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : progressValue; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            if (done) return;
            done = true;
            if (completed != null) completed(this);
        }
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what the top waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int yieldFrame;
        internal float waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop() { done = true; stack.Clear(); }

        // The routine's method and its owner, e.g. "StartUpImpl of SystemStartup".
        public override string ToString()
        {
            // Unity's own Coroutine prints only its type name; this takes the text between '<' and
            // '>' in the iterator's type name, or the whole type name if there is no such pair.
            string n = routine.GetType().Name;
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return (a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n) + " of " + owner.GetType().Name;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= yieldFrame) return false;
            if (wait is WaitForSeconds) return Time.time >= waitUntil;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            return true;
        }

        // Runs the coroutine up to its next wait.
        internal void Step()
        {
            while (!done)
            {
                if (!owner || stack.Count == 0) { Stop(); return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count > 0) continue;
                    done = true;
                    Frames.Finished(this);
                    return;
                }
                object value = top.Current;
                if (value is IEnumerator && !(value is Coroutine))
                {
                    stack.Push((IEnumerator)value);
                    continue;
                }
                wait = value;
                yieldFrame = Time.frameCount;
                if (value is WaitForSeconds) waitUntil = Time.time + ((WaitForSeconds)value).seconds;
                return;
            }
        }
    }
}
