// Stands in for HOTween's TweenParms and SequenceParms: the settings a tween or sequence is made with.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public abstract class Parms<T> where T : Parms<T>
    {
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenDelegate.TweenCallback onStart, onUpdate, onStepComplete, onComplete;

        // -1 loops for ever.
        public T Loops(int loops)
        {
            this.loops = loops;
            return (T)this;
        }

        public T Loops(int loops, LoopType loopType)
        {
            this.loopType = loopType;
            return Loops(loops);
        }

        public T OnStart(TweenDelegate.TweenCallback callback)
        {
            onStart = callback;
            return (T)this;
        }

        public T OnUpdate(TweenDelegate.TweenCallback callback)
        {
            onUpdate = callback;
            return (T)this;
        }

        public T OnStepComplete(TweenDelegate.TweenCallback callback)
        {
            onStepComplete = callback;
            return (T)this;
        }

        public T OnComplete(TweenDelegate.TweenCallback callback)
        {
            onComplete = callback;
            return (T)this;
        }
    }

    public class SequenceParms : Parms<SequenceParms>
    {
    }

    public class TweenParms : Parms<TweenParms>
    {
        internal class PropSpec
        {
            public string name;
            public object value;
            public bool relative;
        }

        internal readonly List<PropSpec> props = new List<PropSpec>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal float delay;
        internal bool speedBased;

        // value is the end value (or a path plug-in); relative adds it to the start value.
        public TweenParms Prop(string name, object value, bool relative = false)
        {
            props.Add(new PropSpec { name = name, value = value, relative = relative });
            return this;
        }

        public TweenParms Ease(EaseType ease)
        {
            this.ease = ease;
            return this;
        }

        public TweenParms Delay(float delay)
        {
            this.delay = delay;
            return this;
        }

        // The duration given to the tween is then a speed in units per second.
        public TweenParms SpeedBased(bool speedBased = true)
        {
            this.speedBased = speedBased;
            return this;
        }
    }
}
