// Stands in for Holoville.HOTween.Tweener: sets the named fields or properties of its target by
// reflection, from their values at start-up to the values given, eased, looped and delayed.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
    /// <summary>
    /// Tweens are made here only through HOTween.To, From and Shake, and none of the public Tweener
    /// members of HOTween, such as ResetAndChangeParms, are present.
    /// </summary>
    public class Tweener : Tween
    {
        class PropTween
        {
            public MemberInfo member;
            public Type type;
            public object value;
            public bool relative;
            public float[] start, end;
            public float[][] path;
        }

        readonly object target;
        readonly float durationOrSpeed;
        readonly bool speedBased, from;
        readonly float delay;
        readonly EaseType ease;
        readonly List<PropTween> props = new List<PropTween>();
        internal float shakePeriod;
        float duration, time, delayLeft;
        bool captured, started;

        internal Tweener(object target, float durationOrSpeed, TweenParms parms, bool from)
        {
            this.target = target;
            this.durationOrSpeed = durationOrSpeed;
            this.from = from;
            speedBased = parms.speedBased;
            delay = delayLeft = parms.delay;
            ease = parms.ease;
            loops = parms.loops;
            loopType = parms.loopType;
            onStart = parms.onStart;
            onUpdate = parms.onUpdate;
            onStepComplete = parms.onStepComplete;
            onComplete = parms.onComplete;
            foreach (TweenParms.PropSpec p in parms.props)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                PropTween pt = new PropTween { value = p.value, relative = p.relative };
                Type t = target.GetType();
                PropertyInfo pi = t.GetProperty(p.name, flags);
                FieldInfo fi = pi == null ? t.GetField(p.name, flags) : null;
                if (pi == null && fi == null)
                {
                    throw new ArgumentException("HOTween: " + t.Name + " has no field or property " + p.name);
                }
                pt.member = (MemberInfo)pi ?? fi;
                pt.type = pi != null ? pi.PropertyType : fi.FieldType;
                props.Add(pt);
            }
            if (from)
            {
                Capture();
                Apply(0);
            }
        }

        object Get(PropTween p)
        {
            PropertyInfo pi = p.member as PropertyInfo;
            return pi != null ? pi.GetValue(target) : ((FieldInfo)p.member).GetValue(target);
        }

        void Set(PropTween p, float[] v)
        {
            object value = Values.FromFloats(v, p.type);
            PropertyInfo pi = p.member as PropertyInfo;
            if (pi != null)
            {
                pi.SetValue(target, value);
            }
            else
            {
                ((FieldInfo)p.member).SetValue(target, value);
            }
        }

        // Takes the start values from the target; the length of the longest change sets a speed-based duration.
        void Capture()
        {
            captured = true;
            float length = 0;
            foreach (PropTween p in props)
            {
                float[] current = Values.ToFloats(Get(p));
                PlugVector3Path plug = p.value as PlugVector3Path;
                if (plug != null)
                {
                    p.path = plug.Polyline(current, p.relative);
                    length = Math.Max(length, Values.Length(p.path));
                    continue;
                }
                float[] given = Values.ToFloats(p.value);
                for (int i = 0; p.relative && i < given.Length; i++)
                {
                    given[i] += current[i];
                }
                p.start = from ? given : current;
                p.end = from ? current : given;
                length = Math.Max(length, Values.Distance(p.start, p.end));
            }
            duration = speedBased ? (durationOrSpeed > 0 ? length / durationOrSpeed : 0) : durationOrSpeed;
        }

        void Apply(float progress)
        {
            bool back = loopType != LoopType.Restart && completedLoops % 2 == 1;
            float f;
            if (!back)
            {
                f = Easing.Evaluate(ease, progress, shakePeriod);
            }
            else if (loopType == LoopType.Yoyo)
            {
                f = Easing.Evaluate(ease, 1 - progress, shakePeriod);
            }
            else
            {
                f = 1 - Easing.Evaluate(ease, progress, shakePeriod);
            }
            foreach (PropTween p in props)
            {
                Set(p, p.path != null ? Values.OnPath(p.path, f) : Values.Lerp(p.start, p.end, f));
            }
        }

        internal override float Step(float deltaTime)
        {
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            if (killed || isComplete || (unityTarget is object && unityTarget == null))
            {
                killed = killed || !isComplete;
                return deltaTime;
            }
            if (delayLeft > 0)
            {
                delayLeft -= deltaTime;
                if (delayLeft > 0)
                {
                    return -1;
                }
                deltaTime = -delayLeft;
            }
            if (!captured)
            {
                Capture();
            }
            if (!started)
            {
                started = true;
                Call(onStart);
            }
            time += deltaTime;
            while (time >= duration)
            {
                Apply(1);
                time -= duration;
                if (EndLoop())
                {
                    return time;
                }
                if (killed)
                {
                    return 0;
                }
                if (duration <= 0)
                {
                    time = 0;
                    return -1;
                }
            }
            Apply(time / duration);
            Call(onUpdate);
            return -1;
        }

        internal override void Rewind()
        {
            base.Rewind();
            time = 0;
            started = false;
            delayLeft = delay;
        }

        internal override int KillTarget(object target)
        {
            if (Equals(this.target, target))
            {
                Kill();
                return 1;
            }
            return 0;
        }
    }
}
