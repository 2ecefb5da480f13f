// Stands in for Holoville.HOTween.HOTween (the tween engine's entry point): starts, finds and kills tweens,
// and advances the running ones on every frame of the engine loop.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        static readonly List<Tween> running = new List<Tween>();
        static HOTweenUpdater updater;

        public static void Init(bool permanentInstance)
        {
            EnsureUpdater();
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            Tweener tweener = new Tweener(target, duration, parms, false);
            tweener.Play();
            return tweener;
        }

        // Tweens from the given values to the current ones; the target jumps to the given values now.
        public static Tweener From(object target, float duration, TweenParms parms)
        {
            Tweener tweener = new Tweener(target, duration, parms, true);
            tweener.Play();
            return tweener;
        }

        // Swings from the given values back to the current ones; period is in seconds, amplitude is
        // carried by the given values themselves.
        public static Tweener Shake(object target, float duration, TweenParms parms, float amplitude, float period)
        {
            Tweener tweener = new Tweener(target, duration, parms.Ease(EaseType.EaseOutElastic), true);
            tweener.shakePeriod = duration > 0 ? period / duration : 0.3f;
            tweener.Play();
            return tweener;
        }

        // Kills the given tween, or every tween (also inside sequences) whose target is the given object;
        // returns how many were killed.
        public static int Kill(object targetOrTween)
        {
            Tween tween = targetOrTween as Tween;
            if (tween != null)
            {
                tween.Kill();
                return 1;
            }
            int killed = 0;
            foreach (Tween t in running.ToArray())
            {
                killed += t.KillTarget(targetOrTween);
            }
            return killed;
        }

        internal static void Add(Tween tween)
        {
            EnsureUpdater();
            if (!running.Contains(tween))
            {
                running.Add(tween);
            }
        }

        internal static void Remove(Tween tween)
        {
            running.Remove(tween);
        }

        static void EnsureUpdater()
        {
            if (updater == null)
            {
                GameObject go = new GameObject("HOTween");
                Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<HOTweenUpdater>();
            }
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween t in running.ToArray())
            {
                if (t.playing && t.Step(deltaTime) >= 0)
                {
                    running.Remove(t);
                }
            }
        }
    }

    // The hidden object that the engine loop updates once a frame.
    internal class HOTweenUpdater : MonoBehaviour
    {
        void Update()
        {
            HOTween.Update(Time.deltaTime);
        }
    }
}
