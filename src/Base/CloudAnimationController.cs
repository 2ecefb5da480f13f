/*
 * Shows a cloud overlay above the current UI and animates it away or back. Create adds the UI
 * manager's current depth and sorting order to the prefab's panel, so the overlay stacks on top.
 * The constructor turns on a touch box, gathers every child sprite as a cloud and records itself
 * in the static Instance. PlayForward plays each cloud's position and alpha tweens, hides the
 * touch box and schedules removal of the object. PlayReverse swaps each tween's ends and halves
 * its duration before playing it.
 */
using UnityEngine;

namespace Base
{
    public class CloudAnimationController : LMonoBehaviour
    {
        public static CloudAnimationController Instance;
        private const string GUI_PATH = "CloudAnimation";
		private const float reverseScale = 2.0f;

        private GameObject touchBox;
		private UISprite[] clouds;
        
        public CloudAnimationController(LSharpBehavior behavior) : base(behavior)
        {
            touchBox = mBehavior.GetCtrl("TouchBox");
            // The touch box stays active until PlayForward hides it.
            touchBox.SetActive(true);

            clouds = transform.GetComponentsInChildren<UISprite>();
            
            Instance = this;
            // A load progress view is created only when no login manager exists yet.
            if (SysLoginManager.GetInstance() == null)
            {
                LoadProgressController.Create();
            }
        }

        public static CloudAnimationController Create()
        {
            var go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(go, UIManager.GetInstance().gameObject);

            // Adding, not assigning, keeps the prefab's own depth and sorting order as offsets
            // above what the UI manager already shows.
            go.GetComponent<UIPanel>().depth += UIManager.GetInstance().curDepth;
            go.GetComponent<UIPanel>().sortingOrder += UIManager.GetInstance().currentSortingOrder;

            return go.GetLSharp<CloudAnimationController>();
        }

        public void PlayForward()
        {
            for (int i = 0; i < clouds.Length; i++)
            {
                clouds[i].GetComponent<TweenPosition>().PlayForward();
                clouds[i].GetComponent<TweenAlpha>().PlayForward();
            }
            touchBox.SetActive(false);

            // The object removes itself after a lifetime of reverseScale, which is 2.
            gameObject.AddComponent<AutoDestroy>().SetLifeTime(reverseScale);

            if (LoadProgressController.GetInstance() != null)
            {
                // When a load progress view exists, it is told that login has finished.
                LoadProgressController.GetInstance().LoginFinish();
            }
        }

        public void PlayReverse(SystemDelegate.VoidDelegate onComplete = null)
        {
            TweenPosition tween = null;
            TweenAlpha alpha = null;
            for (int i = 0; i < clouds.Length; i++)
            {
                tween = clouds[i].GetComponent<TweenPosition>();
                // value serves as a temporary for swapping from and to. A tween from 0 to 1
                // becomes from 1 to 0, and a duration of 1.0 becomes 0.5; each further call swaps
                // the ends again and halves the duration again.
                tween.value = tween.to;
                tween.to = tween.from;
                tween.from = tween.value;
                tween.duration /= reverseScale;
                tween.PlayForward();

                alpha = clouds[i].GetComponent<TweenAlpha>();
                alpha.value = alpha.to;
                alpha.to = alpha.from;
                alpha.from = alpha.value;
                alpha.duration /= reverseScale;
                alpha.PlayForward();
            }
            if(onComplete != null)
            {
                // Only the last cloud's position tween reports completion.
                EventDelegate.Add(tween.onFinished, () =>
                {
                    onComplete();
                });
            }
        }

        public override void OnDestroy()
        {
            // A cloud that goes after a newer one came leaves the newer one as the instance.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
