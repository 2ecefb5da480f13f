/*
 * Floats a short text tip upward and destroys it when the tween finishes. Create loads the panel
 * and, given an anchor, positions it over the anchor's screen point. The constructor has already
 * started PlayAnimation, and Init then sets the text, colour and callback and hides the panel
 * before the coroutine's initial wait ends. Follow and AdjustDepth can be chained on the returned
 * controller. The anchor and the rise height are static and shared by every tip.
 */
using Holoville.HOTween;
using System.Collections;
using UnityEngine;

namespace Base
{
    public class WeakTipController : LMonoBehaviour
    {
        private const string WEAK_TIP_NAME = "WeakTipPanel";
        /// <summary>
        /// Static, so Follow uses the anchor from the most recent Create call, even on an earlier
        /// tip.
        /// </summary>
        public static Transform targetAnchor;
        public UILabel labelSprite;
        // 上升y轴高度(控制器方式修改y轴高度)
        private static int spanRangeY_ = 90;
        /// <summary>
        /// Tween duration in seconds, shared by all tips.
        /// </summary>
        public static float duration = 2f;
        protected UIPanel panel_;
        protected SystemDelegate.GoDelegate callback_;
        protected Sequence action_;

        public WeakTipController(LSharpBehavior behavior)
            : base(behavior)
        {
            this.labelSprite = behavior.GetLabel("weaktip_text_label");
            this.Initialize();
        }

        /// <summary>
        /// Virtual so subclasses can change the setup. PlayAnimation clears the x rotation again
        /// after its wait.
        /// </summary>
        public virtual void Initialize()
        {
            Vector3 localEulerAngles = transform.localEulerAngles;
            localEulerAngles.x = 0;
            transform.localEulerAngles = localEulerAngles;

            UIManager.GetInstance().CreateTopLayer(transform);

            mBehavior.StartCoroutine(PlayAnimation());
        }

        #region 创建提示
        /// <summary>
        /// 创建提示
        /// </summary>
        public static WeakTipController Create(string content)
        {
            // Passing Color.cyan keeps the prefab's label colour, because Init applies only
            // colours other than cyan.
            return Create(content, null, Color.cyan, null);
        }

        /// <summary>
        /// 创建提示
        /// </summary>
        public static WeakTipController Create(string content, Color colorVal)
        {
            return Create(content, null, colorVal, null);
        }

        /// <summary>
        /// 创建提示
        /// </summary>
        public static WeakTipController Create(string content, SystemDelegate.GoDelegate callback)
        {
            return Create(content, callback, Color.green, null);
        }

        /// <summary>
        /// 创建提示
        /// </summary>
        public static WeakTipController Create(string content, Transform anchor)
        {
            return Create(content, null, Color.green, anchor);
        }

        /// <summary>
        /// 创建提示
        /// </summary>
        public static WeakTipController Create(string content, SystemDelegate.GoDelegate callback, Color colorVal, Transform anchor)
        {
            targetAnchor = anchor;
            GameObject weakTipObject = AssetBundleLoad.Instance.CreateGameObject(WEAK_TIP_NAME);
            WeakTipController tipController = (WeakTipController)weakTipObject.GetControllerObj<WeakTipController>();
            if (anchor != null)
            {
                // Projects the anchor's world position to screen space through the main camera,
                // then back into world space through the camera for layer 5, so the tip appears
                // over the anchor in the UI.
                Vector3 screenpos = Camera.main.WorldToScreenPoint(anchor.position);
                weakTipObject.transform.position = UICamera.FindCameraForLayer(5).GetComponent<Camera>().ScreenToWorldPoint(screenpos);
                spanRangeY_ = 50;
            }
            tipController.Init(content, callback, colorVal);
            return tipController;
        }

        /// <summary>
        /// 初始化提示信心
        /// </summary>
        private void Init(string content, SystemDelegate.GoDelegate callback, Color colorVal)
        {
            callback_ = callback;
            labelSprite.text = content;
            // Cyan acts as a no-change marker, so a tip cannot be explicitly recoloured to cyan.
            if (colorVal != Color.cyan)
            {
                labelSprite.color = colorVal;
            }
            panel_ = gameObject.GetComponent<UIPanel>();
            // Stays invisible until PlayAnimation sets alpha back to 1.
            panel_.alpha = 0;
        }

        /// <summary>
        /// 跟随特定目标物体
        /// </summary>
        public WeakTipController Follow()
        {
            if (targetAnchor != null)
            {
                FollowTarget follow = gameObject.AddComponent<FollowTarget>();
                follow.Target = targetAnchor;
            }
            return this;
        }

        /// <summary>
        /// 调整提示深度
        /// </summary>
        public WeakTipController AdjustDepth(WeakTipDepth weakTipDepth)
        {
            gameObject.GetComponent<UIPanel>().depth = (int)weakTipDepth;
            return this;
        }
        #endregion

        #region 播放动画
        /// <summary>
        /// 播放动画
        /// </summary>
        public IEnumerator PlayAnimation()
        {
            // Waits before playing, so Init has already set the text, colour and callback.
            yield return 2;
            Vector3 angle = transform.localEulerAngles;
            angle.x = 0;
            transform.localEulerAngles = angle;
            if (callback_ != null)
            {
                mBehavior.StartCoroutine(RunCallback());
            }
            panel_.alpha = 1;
            // Shifts the tip 500 units back along local z, and the rise starts from that shifted
            // position.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 500f);
            Vector3 originPos = transform.localPosition;
            // End runs on completion and destroys the tip. Example: with the defaults, the tip
            // climbs from y to y+90 over 2 seconds.
            Sequence playAction = new Sequence(new SequenceParms().OnComplete(End));
            playAction.Append(HOTween.To(
                 transform,
                 duration,
                 new TweenParms().Prop("localPosition", new Vector3(originPos.x, originPos.y + spanRangeY_, originPos.z)))
                );
            playAction.Play();
            action_ = playAction;
        }

        public int spanRangeY
        {
            set { spanRangeY_ = value; }
        }

        /// <summary>
        /// The callback fires half a second after the tip appears, while it is still rising, and
        /// receives the tip's GameObject.
        /// </summary>
        public IEnumerator RunCallback()
        {
            yield return new WaitForSeconds(0.5f);
            if (callback_ != null)
            {
                callback_(gameObject);
            }
        }
        #endregion

        public void End()
        {
            // Detaches from the parent before destroying. action_ is cleared so OnDestroy does not
            // kill the finished sequence.
            this.transform.parent = null;
            GameObject.Destroy(gameObject);
            action_ = null;
        }

        public override void OnDestroy()
        {
            // Kills a tween that is still running when the tip is destroyed early, so it stops
            // driving a destroyed transform.
            if (action_ != null)
            {
                action_.Kill();
                action_ = null;
            }
        }
    }
}
