/*
 * Drives a model's Animation component so it idles on a default clip and, after a random wait of
 * two to five seconds, plays a randomly chosen clip once before returning to the default. The
 * constructor picks the default clip, collects every state not in the exception list into two
 * parallel lists, and starts the timed loop. After each pass the loop starts a new copy of itself
 * as a fresh coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class RandomAni : LMonoBehaviour
    {
        private Animation mAnimation;
        private AnimController animCtrl;
        /// <summary>
        /// mAniList and mAniStateList are filled together, so one index names a clip in the first
        /// and its state in the second.
        /// </summary>
        private List<string> mAniList = new List<string>();
        private List<string> mAniExceptList = new List<string>();
        private List<AnimationState> mAniStateList =  new List<AnimationState>();
        private Vector2 mTimeRange = new Vector2(2f, 5f);
        //优先播放某个指定动画，
        private string mDefaultAni = "daiji";

        public RandomAni(LSharpBehavior behavior) : base(behavior)
        {
            float clipTime = 0;
            mAniExceptList.Add("diaoluo");

            mAnimation = mBehavior.GetComponent<Animation>();
            if (mAnimation == null)
            {
                mAnimation = gameObject.GetComponentInChildren<Animation>();
            }

            // The component's own clip becomes the default unless it is in the exception list; in
            // that case "daiji" is kept.
            if (mAnimation.clip != null &&!mAniExceptList.Contains(mAnimation.clip.name)) {
                mDefaultAni = mAnimation.clip.name;
            }

            foreach (var item in mAnimation)
            {
                // clipTime keeps the length of the component's clip. It delays the switch to the
                // default when that clip is excluded.
                if (mAnimation.clip != null && ((AnimationState)item).name == mAnimation.clip.name)
                {
                    clipTime = ((AnimationState)item).length;
                }

                if (!mAniExceptList.Contains(((AnimationState)item).name))
                {
                    mAniList.Add(((AnimationState)item).name);
                    mAniStateList.Add(((AnimationState)item));
                    if (((AnimationState)item).name == mDefaultAni)
                    {
                        ((AnimationState)item).wrapMode = WrapMode.Loop;
                    }
                }
            }

            // When the component's clip differs from the default, which only happens when it is
            // excluded, the default starts after clipTime seconds instead of at once.
            if (mAnimation.clip == null || mDefaultAni == mAnimation.clip.name)
            {
                mAnimation.Play(mDefaultAni);
            }
            else
            {
                StartCoroutine(PlayDefaultAni(clipTime));
            }
            mBehavior.StartCoroutine(PlayRandomByTimeRange());
        }

        IEnumerator PlayRandomByTimeRange()
        {
            // Float Range, so the wait can be anything from 2 to 5 seconds inclusive.
            float randomTime = UnityEngine.Random.Range(mTimeRange.x, mTimeRange.y);
            yield return new WaitForSeconds(randomTime);
            // With no playable clips the coroutine ends here, and no further random plays are
            // scheduled.
            if (mAniList.Count == 0)
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                // Integer Range excludes Count, so any listed clip can be picked, the default
                // included.
                int randomAniIndex = UnityEngine.Random.Range(0, mAniList.Count);
                    this.mAnimation.Play(mAniList[randomAniIndex]);

                yield return new WaitForSeconds(mAniStateList[randomAniIndex].length);

                    this.mAnimation.Play(mDefaultAni);
                    mBehavior.StartCoroutine(PlayRandomByTimeRange());
            }
        }
        private IEnumerator PlayDefaultAni(float time)
        {
            yield return new WaitForSeconds(time);
            mAnimation.Play(mDefaultAni);
        }
    }
}
