/*
 * Shows a glowing text panel. Create loads the "LightTipPanel" asset and gets its controller, and
 * Init places it under the UI main camera and sets the text.
 */
using UnityEngine;

namespace Base
{
    /// <summary>
    /// 攻城的时候两方文字发光
    /// </summary>
    public class LightTipController : LMonoBehaviour
    {
        public LightTipController(LSharpBehavior behavior)
            : base(behavior)
        {
            mTipContent = mBehavior.GetLabel("TipContent");
        }

        private const string LIGHT_TIP_NAME = "LightTipPanel";

        private UILabel mTipContent;

        // 播放特效方法
        public static void Create(string content)
        {
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(LIGHT_TIP_NAME);
            LightTipController c = go.GetControllerObj<LightTipController>();
            c.Init(content);
        }

        public void Init(string content)
        {
            UIHelper.ResetTransform(gameObject, UICamera.mainCamera.gameObject, true);

            mTipContent.text = content;

            mTipContent.overflowMethod = UILabel.Overflow.ClampContent;
            // Clamps the label to the screen. The width is at most Screen.width, and the height is
            // its current value plus 200, capped at Screen.height. Example: height 300 on a
            // 400-high screen gives min(500, 400) = 400.
            mTipContent.width = Mathf.Min(mTipContent.width, Screen.width);
            mTipContent.height = Mathf.Min(mTipContent.height + 200, Screen.height);
        }
    }
}
