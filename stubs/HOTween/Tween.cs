// Stands in for HOTween's tween base (Tweener and Sequence): play state, loops and callbacks.
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public abstract class Tween
    {
        internal bool playing;
        internal bool killed;
        internal bool owned;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenDelegate.TweenCallback onStart, onUpdate, onStepComplete, onComplete;

        public bool isComplete { get; protected set; }
        public int completedLoops { get; protected set; }

        public void Play()
        {
            playing = true;
            if (!owned && !killed && !isComplete)
            {
                HOTween.Add(this);
            }
        }

        public void PlayForward()
        {
            Play();
        }

        public void Pause()
        {
            playing = false;
        }

        public void Kill()
        {
            killed = true;
            playing = false;
            HOTween.Remove(this);
        }

        // Advances by deltaTime; returns the time left over once finished (or killed), else -1.
        internal abstract float Step(float deltaTime);

        // Back to the start of the first loop, keeping the captured start values.
        internal virtual void Rewind()
        {
            isComplete = false;
            completedLoops = 0;
        }

        internal abstract int KillTarget(object target);

        // Ends one loop; returns true when the last loop is done (and OnComplete was called).
        protected bool EndLoop()
        {
            completedLoops++;
            Call(onUpdate);
            Call(onStepComplete);
            if (loops >= 0 && completedLoops >= loops)
            {
                isComplete = true;
                Call(onComplete);
                return true;
            }
            return false;
        }

        protected static void Call(TweenDelegate.TweenCallback callback)
        {
            if (callback != null)
            {
                callback();
            }
        }
    }
}
