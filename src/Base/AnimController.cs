/*
 * Drives a legacy Animation component by clip name. At construction it sorts the clips into idle
 * clips (prefix "idle") and click clips (prefix "click"). Public calls start coroutines on the
 * anchor MonoBehaviour through PlayIEnumerator, which keeps one running at a time, so each new
 * request cancels the sequence before it. One-shot clips and ordered sets (pre_X, X, X_next) hand
 * over to a loop when done: the named loop, or idle, which is rolled at random when there are
 * several idle clips. curAnim and loopAnim are state shared between calls, and AnimStartEvent
 * reports each clip as it starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class AnimController
    {
        private MonoBehaviour anchor;
        private Animation anim;

        /// <summary>
        /// Position in clickList for the next PlayClick; it wraps, so three click clips play 0, 1,
        /// 2, 0 and so on.
        /// </summary>
        private int clickIndex;
        /// <summary>
        /// Name of the clip last started through Play, or "idle" while idling; cleared when a
        /// one-shot or set step finishes. PlayIdle and _PlaySetAnim read it to skip a restart or to
        /// pick a transition clip.
        /// </summary>
        private string curAnim;
        /// <summary>
        /// Loop to return to after a one-shot that has no callback; empty is treated as "idle".
        /// </summary>
        private string loopAnim;

        private SystemDelegate.StringBoolDelegate AnimStartEvent;
        private List<string> animNameList = new List<string>();
        private List<string> idleList = new List<string>();
        private List<string> clickList = new List<string>();


        /// <summary>
        /// The one coroutine this controller owns; PlayIEnumerator and Stop stop it before anything
        /// else starts.
        /// </summary>
        private Coroutine _Coroutine;


        public AnimController(MonoBehaviour coroAnchor, Animation a, SystemDelegate.StringBoolDelegate animStartEvent = null)
        {
            anchor = coroAnchor;
            anim = a;

            AnimStartEvent = animStartEvent;

            // Without an Animation the clip lists stay empty, so the public methods either return
            // or run their callbacks at once.
            if (anim == null)
            {
                return;
            }

            anim.cullingType = AnimationCullingType.AlwaysAnimate;

            foreach (AnimationState state in anim)
            {
                var animName = state.clip.name;
                animNameList.Add(animName);

                if (animName.StartsWith("idle"))
                {
                    idleList.Add(animName);
                }
                else if (animName.StartsWith("click"))
                {
                    clickList.Add(animName);
                }
            }

            // With several idle clips each is set to play once, so _RollIdleAnimation sees
            // isPlaying go false and picks the next; a single idle clip is left to PlayLoop, which
            // loops it.
            if (idleList.Count > 1)
            {
                for (int i = 0; i < idleList.Count; i++)
                {
                    anim[idleList[i]].wrapMode = WrapMode.Once;
                }
            }
        }

        void PlayIEnumerator(IEnumerator routine)
        {
            if (_Coroutine != null)
            {
                // Cancelling the old routine also drops any callback it was still waiting to run.
                anchor.StopCoroutine(_Coroutine);
            }
            _Coroutine = anchor.StartCoroutine(routine);
        }

        void CallAnimStartEvent(string animName, bool loop)
        {
            if (AnimStartEvent != null) AnimStartEvent(animName, loop);
        }

        #region Play Animation

        /// <summary>
        /// 播放动画
        /// </summary>
        void Play(string animName)
        {
            // Unknown names are ignored without error and leave curAnim unchanged.
            if (animNameList.Contains(animName))
            {
                anim.Play(animName);
                curAnim = animName;
            }
        }

        void PlayDefaultLoop()
        {
            if (string.IsNullOrEmpty(loopAnim))
            {
                loopAnim = "idle";
            }

            // Idle goes through PlayIdle so that several idle clips are rolled instead of one clip
            // being looped.
            if (loopAnim.Equals("idle"))
            {
                PlayIdle();
            }
            else
            {
                PlayLoop(loopAnim);
            }
        }

        /// <summary>
        /// 播放loop
        /// </summary>
        void PlayLoop(string animName)
        {
            // An unknown loop name falls back to "idle"; if there is no clip named exactly "idle",
            // nothing plays and loopAnim keeps its old value.
            if (!animNameList.Contains(animName))
            {
                animName = "idle";
            }

            if (animNameList.Contains(animName))
            {
                anim[animName].wrapMode = WrapMode.Loop;
                loopAnim = animName;
                Play(animName);
                CallAnimStartEvent(animName, true);
            }
        }

        public void PlayClick(SystemDelegate.VoidDelegate onComplete = null)
        {
            if (clickList.Count > 0)
            {
                PlayOnceImmediate(clickList[clickIndex], onComplete);
            }
            else
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            }

            // Advances only with two or more clicks; with one click clickIndex stays 0.
            if (clickList.Count > 1)
            {
                clickIndex++;
                clickIndex %= clickList.Count;
            }
        }

        /// <summary>
        /// 播放只播放一次的动作
        /// </summary>
        public void PlayOnceImmediate(string animName, SystemDelegate.VoidDelegate onComplete = null, float deleteTime = 0)
        {
            // Unknown clip or no Animation: the callback still runs, synchronously, so a caller
            // waiting on it carries on.
            if (anim == null || !animNameList.Contains(animName))
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }

            PlayIEnumerator(_PlayOnceImmediate(animName, onComplete, deleteTime));
        }

        IEnumerator _PlayOnceImmediate(string animName, SystemDelegate.VoidDelegate onComplete, float deleteTime = 0)
        {
            anim.Stop();
            Play(animName);
            CallAnimStartEvent(animName, false);
            // deleteTime shortens the wait: a 2 s clip with deleteTime 0.3 ends the wait after 1.7
            // s, before the clip's last frames.
            yield return new WaitForSeconds(anim[animName].length - deleteTime);
            curAnim = string.Empty;

            // A given callback replaces the return to the default loop; the caller then decides
            // what plays next.
            if (onComplete != null)
            {
                onComplete();
            }
            else
            {
                PlayDefaultLoop();
            }
        }

        /// <summary>
        /// 立即停止当前动作，播放loop动作
        /// </summary>
        public void PlayLoopImmediate(string loopName)
        {
            if (anim == null)
            {
                return;
            }
            Stop();
            PlayLoop(loopName);
        }

        /// <summary>
        /// 随机播放idle动作
        /// </summary>

        public void PlayIdle()
        {
            if (anim == null)
            {
                return;
            }
            // Already idling: return rather than restart the idle clip or the random roll.
            if ("idle".Equals(curAnim))
            {
                return;
            }
            // Set before branching; the roll calls anim.Play directly, so curAnim stays "idle"
            // while individual idle clips play.
            curAnim = "idle";

            if (idleList.Count <= 1)
            {
                PlayLoop("idle");
            }
            else
            {
                PlayIEnumerator(_RollIdleAnimation());
            }
        }


        IEnumerator _RollIdleAnimation()
        {
            CallAnimStartEvent("idle", true);
            while (true)
            {
                // Integer Random.Range excludes its maximum, so any index from 0 to Count-1 can
                // come up, and the same clip may repeat.
                var idleName = idleList[UnityEngine.Random.Range(0, idleList.Count)];
                anim.Play(idleName);
                // Waits one frame at a time until the Once-wrapped clip ends; the outer loop ends
                // only when the coroutine is stopped.
                while (anim.isPlaying)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 按顺序播放动画组
        /// </summary>
        public void PlaySetAnim(string animName, string loopAnimation, SystemDelegate.VoidDelegate onStart = null, SystemDelegate.VoidDelegate onComplete = null)
        {
            // No Animation: both callbacks run at once, in order.
            if (anim == null)
            {
                if (onStart != null)
                {
                    onStart();
                }
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }

            PlayIEnumerator(_PlaySetAnim(animName, loopAnimation, onStart, onComplete));
        }

        List<string> GetSetPre(string animName)
        {
            List<string> list = new List<string>();
            // Returns zero or one name: "pre_X" when such a clip exists, for example pre_build for
            // build.
            string pre = string.Format("pre_{0}", animName);
            if (animNameList.Contains(pre))
            {
                list.Add(pre);
            }
            return list;
        }

        List<string> GetSetNext(string animName)
        {
            List<string> list = new List<string>();
            // Likewise "X_next", for example build_next.
            string next = string.Format("{0}_next", animName);
            if (animNameList.Contains(next))
            {
                list.Add(next);
            }
            return list;
        }

        /// <summary>
        /// Order is pre_X, X, X_next, each only if the clip exists.
        /// </summary>
        List<string> GetSetList(string animName)
        {
            List<string> list = new List<string>();
            list.AddRange(GetSetPre(animName));

            if (animNameList.Contains(animName))
            {
                list.Add(animName);
            }

            list.AddRange(GetSetNext(animName));
            return list;
        }

        IEnumerator _PlaySetAnim(string animName, string loopAnimation, SystemDelegate.VoidDelegate OnStart = null, SystemDelegate.VoidDelegate onComplete = null)
        {
            // Stored first, so a PlayDefaultLoop that starts after this call returns to the new
            // loop.
            loopAnim = loopAnimation;
            List<string> setList = new List<string>();

            // A non-idle clip is running: queue its exit clip and let its current cycle finish.
            if (!string.IsNullOrEmpty(curAnim) && !"idle".Equals(curAnim))
            {
                setList.AddRange(GetSetNext(curAnim));

                //if in produce, play finish
                if ("produce".Equals(curAnim) && !"finish".Equals(loopAnim))
                {
                    // A running "produce" also queues "finish_next", unless the new loop is
                    // "finish" itself.
                    setList.AddRange(GetSetNext("finish"));
                }

                var curState = anim[curAnim];
                // Waits for the rest of the current cycle less 0.05 s: length 2 and time 3.5 give
                // 3.5 % 2 = 1.5, so the wait is 2 - 1.5 - 0.05 = 0.45 s.
                yield return new WaitForSeconds(curState.length - curState.time % curState.length - 0.05f);
            }

            setList.AddRange(GetSetList(animName));

            // The loop's intro clip goes last, so the full order is [current_next], [finish_next],
            // pre_anim, anim, anim_next, pre_loop.
            setList.AddRange(GetSetPre(loopAnimation));

            // OnStart runs only after the current cycle has been waited out.
            if (OnStart != null) OnStart();

            anim.wrapMode = WrapMode.Once;
            int index = 0;
            while (index < setList.Count)
            {
                Play(setList[index]);
                CallAnimStartEvent(setList[index], false);
                // Every entry passed a Contains check when the list was built, so GetClip finds a
                // clip here.
                yield return new WaitForSeconds(anim.GetClip(setList[index]).length);
                curAnim = string.Empty;
                index++;
            }
            anim.wrapMode = WrapMode.Default;
            // onComplete runs after the loop has started; an unknown loop name plays idle instead.
            PlayLoop(loopAnimation);

            if (onComplete != null)
            {
                onComplete();
            }
        }
        #endregion

        public void Stop()
        {
            if (anim == null)
            {
                return;
            }
            // Cancels any pending sequence and its callbacks as well as the clips.
            if (_Coroutine != null) anchor.StopCoroutine(_Coroutine);
            anim.Stop();
            curAnim = string.Empty;
        }


    }
}
