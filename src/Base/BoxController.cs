/*
 * Drives a box prefab that shows one of three quality models and plays its drop and click
 * animations. Create instantiates the prefab under a parent and returns its controller. The
 * constructor maps each quality to its model, starts the idle animation and finds the drop effect.
 * Init chooses the visible model, and PlayDrop or PlayGet then animates whichever model is active.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class BoxController : LMonoBehaviour
    {
        private const string PREFAB_PATH = "PreBox";

        private AnimController anim;
        private Dictionary<BoxQuality, GameObject> qualityToObj = new Dictionary<BoxQuality, GameObject>();

        private GameObject dropEffect;

        public BoxController(LSharpBehavior behavior) : base(behavior)
        {
            qualityToObj.Add(BoxQuality.Normal, mBehavior.GetCtrl("baoxiang1"));
            qualityToObj.Add(BoxQuality.Good, mBehavior.GetCtrl("BaoXiang2"));
            qualityToObj.Add(BoxQuality.Best, mBehavior.GetCtrl("BaoXiang3"));

            anim = new AnimController(mBehavior, this.GetComponentInChildren<Animation>(), null);
			anim.PlayIdle();

            dropEffect = mBehavior.GetCtrl("DropEffect");
        }

        public static BoxController Create(GameObject parent)
        {
            var go = AssetBundleLoad.Instance.CreateGameObject(PREFAB_PATH);
            UIHelper.ResetTransform(go, parent);
            var lSharp = go.GetLSharp<BoxController>();
            return lSharp;
        }

        public void InitEffect(UIPanel panel)
        {
            // Raises the panel that contains this box to one sorting order above the given panel,
            // so the box draws over it.
            UIHelper.SetPanelSortingOrder(gameObject.GetComponentInParent<UIPanel>(), panel.sortingOrder + 1);
		}

        public void Init(BoxQuality quality)
        {
            foreach (var key in qualityToObj.Keys)
            {
                // Only the model whose key equals quality stays active and every other one is
                // hidden, so a later Init switches models without leftovers.
                qualityToObj[key].SetActive(quality == key);
            }
        }

        public void PlayDrop()
        {
            // Passing anim.Stop as the completion callback halts the animation once the drop clip
            // has played through, and the drop effect turns on at the same moment.
            anim.PlayOnceImmediate("drop", anim.Stop);
            dropEffect.SetActive(true);
        }

        public void PlayGet(SystemDelegate.VoidDelegate onComplete = null)
        {
            // onComplete may be null.
            anim.PlayOnceImmediate("click", onComplete);
        }
    }
}
