// Stands in for Unity's player loop: Start, Update, coroutines, Invoke, LateUpdate, end of frame, destroy. Player and tests drive it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Frames
    {
        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float rate;
        }

        class Doomed
        {
            public Object target;
            public float time;
        }

        static readonly List<Component> scripts = new List<Component>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Doomed> doomed = new List<Doomed>();
        static readonly HashSet<Component> updated = new HashSet<Component>();

        // Set by the host to see the lifecycle calls (Awake, OnEnable, Start, the first Update, OnDisable, OnDestroy), coroutines
        // starting and ending, and scene loads.
        public static Action<string> Trace;

        // Runs one frame of dt seconds (scaled by Time.timeScale).
        public static void Step(float dt)
        {
            Time.Advance(dt);
            Scenes.FinishPendingLoads();

            foreach (Component c in scripts.ToArray())
            {
                MonoBehaviour m = c as MonoBehaviour;
                if (m == null || m.started || !Alive(m)) continue;
                m.started = true;
                object r = Messages.Call(m, "Start");
                if (r is System.Collections.IEnumerator && Alive(m)) m.StartCoroutine((System.Collections.IEnumerator)r);
            }
            // No FixedUpdate or OnGUI call is made anywhere in this loop, whereas Unity runs
            // FixedUpdate at fixed time steps before Update and OnGUI after rendering, so script
            // code in those methods never runs here.
            Each("Update");

            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || Time.time < inv.time) continue;
                if (!inv.owner) { invokes.Remove(inv); continue; }
                if (inv.rate > 0f) inv.time += inv.rate;
                else invokes.Remove(inv);
                Messages.Call(inv.owner, inv.method);
            }
            RunRoutines(false);

            Each("LateUpdate");
            RunRoutines(true);

            // What an OnDestroy destroys in turn goes in the same frame.
            Doomed due;
            while ((due = doomed.Find(d => d.time <= Time.time)) != null)
            {
                doomed.Remove(due);
                if (due.target) due.target.DestroyNow();
            }
            Input.EndFrame();
        }

        static bool Alive(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject != null && b.gameObject.activeNow;
        }

        static void Each(string message)
        {
            foreach (Component c in scripts.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || !Alive(b)) continue;
                MonoBehaviour m = b as MonoBehaviour;
                if (m != null && !m.started) continue;
                if (Trace != null && message == "Update" && updated.Add(b) && Messages.Find(b.GetType(), message, 0) != null) Trace("Update " + b.GetType().Name + " (first)");
                Messages.Call(b, message);
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToArray())
                if (c.Ready(endOfFrame)) c.Step();
            routines.RemoveAll(c => c.done);
        }

        internal static void Register(Component c)
        {
            if (c is Behaviour) scripts.Add(c);
        }

        internal static void Unregister(Component c)
        {
            scripts.Remove(c);
            updated.Remove(c);
            MonoBehaviour m = c as MonoBehaviour;
            if (m == null) return;
            StopRoutines(m, r => true);
            invokes.RemoveAll(i => i.owner == m);
        }

        internal static void StartRoutine(Coroutine c)
        {
            routines.Add(c);
            if (Trace != null) Trace("coroutine " + c + " starts");
            c.Step();
        }

        // A coroutine that waits on one that just ended goes on in the same frame.
        internal static void Finished(Coroutine c)
        {
            if (Trace != null) Trace("coroutine " + c + " ends");
            foreach (Coroutine r in routines.ToArray())
                if (r.wait == c && !r.done) r.Step();
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in routines)
                if (ReferenceEquals(c.owner, owner) && match(c)) c.Stop();
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }

        internal static void ScheduleDestroy(Object target, float t)
        {
            doomed.Add(new Doomed { target = target, time = Time.time + t });
        }

        // Clears the world and the clock (tests start from nothing).
        public static void Reset()
        {
            foreach (GameObject go in Scenes.Roots()) go.DestroyNow();
            scripts.Clear();
            routines.Clear();
            invokes.Clear();
            doomed.Clear();
            updated.Clear();
            Scenes.Reset();
            Time.Reset();
            Input.Reset();
        }
    }

    // Finds and calls the engine's messages (Awake, Start, Update, SendMessage...) by name, public or not.
    internal static class Messages
    {
        static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == args || (args == 1 && n == 0)) { found = m; if (n == args) break; }
                }
            }
            cache[key] = found;
            return found;
        }

        internal static object Call(Component target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m == null) return null;
            if (Frames.Trace != null && name != "Update" && name != "LateUpdate") Frames.Trace(name + " " + target.GetType().Name + " on " + target.name);
            return Invoke(target, m, null);
        }

        internal static bool Send(Component target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name, 1);
            if (m == null) return false;
            Invoke(target, m, m.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}
