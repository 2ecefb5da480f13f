/*
 * Picks one clip at random from the model's Animation states when constructed and replays it
 * forever. The coroutine plays the clip, waits its length, plays it again and starts a fresh copy
 * of itself with the same index. Each state outside the exception list is set to loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class RandomAnimalAni : LMonoBehaviour
    {
        private Animation mAnimation;
        private AnimController animCtrl;
        private List<string> mAniList = new List<string>();
        private List<string> mAniExceptList = new List<string>();
        private List<AnimationState> mAniStateList = new List<AnimationState>();
        private string mRandomAni = "daiji";

        public RandomAnimalAni(LSharpBehavior behavior) : base(behavior)
        {
            float clipTime = 0;
            mAnimation = mBehavior.GetComponent<Animation>();
            if (mAnimation == null)
            {
                mAnimation = gameObject.GetComponentInChildren<Animation>();
            }
            if (mAnimation.clip != null && !mAniExceptList.Contains(mAnimation.clip.name))
            {
                mRandomAni = mAnimation.clip.name;
            }

            foreach (var item in mAnimation)
            {
                if (mAnimation.clip != null && ((AnimationState)item).name == mAnimation.clip.name)
                {
                    clipTime = ((AnimationState)item).length;
                }
                if (!mAniExceptList.Contains(((AnimationState)item).name))
                {
                    mAniList.Add(((AnimationState)item).name);
                    mAniStateList.Add(((AnimationState)item));
                    ((AnimationState)item).wrapMode = WrapMode.Loop;
                }
                    
            }

            int animIdx = UnityEngine.Random.Range(0, mAniList.Count);
            // The random pick replaces the name taken from the component's clip above.
            mRandomAni = mAniList[animIdx];

            mBehavior.StartCoroutine(PlayRandomByTimeRange(animIdx));
        }
        IEnumerator PlayRandomByTimeRange(int index)
        {
            mAnimation.Play(mRandomAni);
            // mAniStateList is filled in step with mAniList, so the same index gives this clip's
            // length.
            yield return new WaitForSeconds(mAniStateList[index].length);
            mAnimation.Play(mRandomAni);
            mBehavior.StartCoroutine(PlayRandomByTimeRange(index));
        }
    }
}
