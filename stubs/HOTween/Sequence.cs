// Stands in for Holoville.HOTween.Sequence: plays its appended tweens and callbacks one after another,
// then replays them from the start for each further loop.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    /// <summary>
    /// Only tweens and callbacks can be appended in this stub, while HOTween's Sequence also offers
    /// Insert, Prepend and AppendInterval.
    /// </summary>
    public class Sequence : Tween
    {
        readonly List<Tween> steps = new List<Tween>();
        readonly List<TweenDelegate.TweenCallback> callbacks = new List<TweenDelegate.TweenCallback>();
        int current;
        bool started;

        public Sequence() : this(new SequenceParms())
        {
        }

        public Sequence(SequenceParms parms)
        {
            loops = parms.loops;
            loopType = parms.loopType;
            onStart = parms.onStart;
            onUpdate = parms.onUpdate;
            onStepComplete = parms.onStepComplete;
            onComplete = parms.onComplete;
        }

        // The tween leaves the frame loop and runs as the next step of this sequence.
        public void Append(Tween tween)
        {
            // Append returns nothing here, while HOTween's Sequence.Append returns the sequence's
            // new duration.
            HOTween.Remove(tween);
            tween.owned = true;
            tween.playing = true;
            steps.Add(tween);
            callbacks.Add(null);
        }

        public void AppendCallback(TweenDelegate.TweenCallback callback)
        {
            steps.Add(null);
            callbacks.Add(callback);
        }

        internal override float Step(float deltaTime)
        {
            if (killed || isComplete)
            {
                return deltaTime;
            }
            if (!started)
            {
                started = true;
                Call(onStart);
            }
            float loopStart = deltaTime;
            while (true)
            {
                while (current < steps.Count)
                {
                    if (steps[current] == null)
                    {
                        callbacks[current++]();
                        continue;
                    }
                    float left = steps[current].Step(deltaTime);
                    if (left < 0)
                    {
                        Call(onUpdate);
                        return -1;
                    }
                    deltaTime = left;
                    current++;
                }
                if (EndLoop())
                {
                    return deltaTime;
                }
                if (killed)
                {
                    return 0;
                }
                current = 0;
                foreach (Tween step in steps)
                {
                    if (step != null)
                    {
                        step.Rewind();
                    }
                }
                // A loop that took no time is replayed on the next frame, not at once.
                if (deltaTime >= loopStart)
                {
                    return -1;
                }
                loopStart = deltaTime;
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            current = 0;
            foreach (Tween step in steps)
            {
                if (step != null)
                {
                    step.Rewind();
                }
            }
        }

        internal override int KillTarget(object target)
        {
            int killed = 0;
            foreach (Tween step in steps)
            {
                if (step != null)
                {
                    killed += step.KillTarget(target);
                }
            }
            return killed;
        }
    }
}
