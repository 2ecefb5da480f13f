/*
 * Shows a tip panel that follows an anchor transform, plays its animation forward, holds it, plays
 * it in reverse and then destroys itself. Create loads the panel from the asset bundle. The
 * constructor gathers the components and starts the animation coroutine, and Init then sets the
 * follow target and the text. The coroutine waits before playing, so Init runs before anything
 * becomes visible.
 */
using Holoville.HOTween;
using System.Collections;
using UnityEngine;

namespace Base
{

    public class BoiTipController : LMonoBehaviour
    {
        private const string WEAK_TIP_NAME = "BoiTipPanel";
        private const string aniName = "BoiTipAni";
        public UIPanel panel;
        private Animation ani;
        private FollowTarget follow;
        private UILabel label;

        /// <summary>
        /// Requires FollowTarget, UIPanel and Animation on the same object and a child label named
        /// "Label". The panel is registered on the top layer before the coroutine starts.
        /// </summary>
        public BoiTipController(LSharpBehavior behavior)
            : base(behavior)
        {
            this.follow = behavior.GetComponent<FollowTarget>();
            this.panel = behavior.GetComponent<UIPanel>();
            this.ani = behavior.GetComponent<Animation>();
            this.label = behavior.GetLabel("Label");
            UIManager.GetInstance().CreateTopLayer(this.panel.transform);
            mBehavior.StartCoroutine(this.PlayAnimation());
        }

        /// <summary>
        /// 创建提示
        /// </summary>
        public static BoiTipController Create(string content, Transform anchor)
        {
            GameObject weakTipObject = AssetBundleLoad.Instance.CreateGameObject(WEAK_TIP_NAME);
            BoiTipController bc = (BoiTipController)LSharpHelper.GetLSharp<BoiTipController>(weakTipObject);
            bc.Init(content, anchor);
            return bc;
        }

        public void Init(string content, Transform anchor)
        {
            this.follow.Target = anchor;
            this.label.text = content;
        }

        private IEnumerator PlayAnimation()
        {
            // Hidden first so nothing shows before the animation starts.
            panel.alpha = 0f;
            yield return 1;
            // 播放动画
            ani[aniName].speed = 1f;
            ani.Play(aniName);
            // Holds the fully played state for half a second beyond the clip's length.
            yield return new WaitForSeconds(ani[aniName].length + 0.5f);

            // 倒过来播放
            ani[aniName].time = ani[aniName].clip.length;
            ani[aniName].speed = -1f;
            ani.Play(aniName);
            yield return new WaitForSeconds(ani[aniName].length);
            panel.alpha = 0f;
            End();
        }

        public void End()
        {
            GameObject.Destroy(this.gameObject);
        }
    }
}
