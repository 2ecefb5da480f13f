/*
 * Base class for tappable objects on the ocean. The constructor adds a MultiTouchItem that routes
 * taps to the virtual OnTap. It also collects every Animation in the children, including inactive
 * ones. Direct children of an "effect" node are hidden and stored by name. Subclasses override
 * OnTap and use the animation and effect helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Base
{
    public class OceanItem : LMonoBehaviour
    {
        protected MultiTouchItem touchItem;
        protected Animation[] anim;
        private Dictionary<string, GameObject> effects = new Dictionary<string, GameObject>();

        public OceanItem(LSharpBehavior behavior) :base(behavior)
        {
            touchItem = mBehavior.gameObject.AddComponent<MultiTouchItem>();
            touchItem.OnTapEvent = OnTap;
            anim = gameObject.GetComponentsInChildren<Animation>(true);
            // Effect children are keyed by name, so two effect children with the same name make
            // Add throw.
            if (UIHelper.FindChildDeep(gameObject, "effect") != null)
            {
                Transform effect = mBehavior.GetCtrl("effect").transform;
                for (int i = 0; i < effect.childCount; i++)
                {
                    GameObject obj = effect.GetChild(i).gameObject;
                    effects.Add(obj.name, obj);
                    obj.SetActive(false);
                }
            }
        }

        public void SetPosition(Vector3 pos)
        {
            UIHelper.ResetTransform(gameObject, OceanController.Instance.gameObject, true);
            // Positions are scaled down by 4 under the ocean root: (40,0,8) becomes (10,0,2).
            transform.localPosition = pos / 4;
        }

        protected virtual void OnTap(Gesture gesture)
        {
            // The tapped object is recorded as MultiTouch's current registered object before
            // subclasses react.
            MultiTouch.Instance.Reg = gameObject;
        }
        protected virtual void PlayClickAnim()
        {
            for (int i = 0; i < anim.Length; i++)
            {
                anim[i].Stop();
                anim[i].Play("click");
                // Each animation plays click once and then falls back to idle.
                anim[i].PlayQueued("idle");
            }
        }

        protected void PlayAnimation(string animName, SystemDelegate.VoidDelegate onFinish)
        {
            if (anim == null && onFinish != null)
            {
                onFinish();
            }
            // The coroutine plays the named clip on every animation and calls onFinish when it is
            // done.
            StartCoroutine(_PlayAnimation(animName, onFinish));
        }

        protected IEnumerator _PlayAnimation(string animName, SystemDelegate.VoidDelegate onFinish)
        {
            for (int i = 0; i < anim.Length; i++)
            {
                anim[i].Stop();
                anim[i].Play(animName);
            }
            // Only the first animation is watched for completion; with no animations onFinish runs
            // at once.
            while (anim.Length > 0 && anim[0].isPlaying)
            {
                yield return 0;
            }
            if (onFinish != null)
            {
                onFinish();
            }
        }

        protected void PlayEffect(string effectName)
        {
            // Exactly one effect, the one whose name matches, is left active; an unknown name
            // hides them all.
            List<string> keys = new List<string>(effects.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                effects[keys[i]].SetActive(keys[i].Equals(effectName));
            }
        }
    }
}
