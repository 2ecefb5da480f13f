/*
 * Shows a reward as either a resource icon or a building icon plus an "X" count, choosing which
 * icon is active by reward type.
 */
using Base;
using UnityEngine;

namespace Basic
{
    public class RewardItemController : LMonoBehaviour
    {
        private UILabel numTxt;
        private UISprite resIcon;
        private UISprite buildIcon;
        private int buildWidth;
        private int buildHeight;

        public RewardItemController(LSharpBehavior behavior) : base(behavior)
        {
            resIcon = mBehavior.GetSprite("Icon");
            buildIcon = mBehavior.GetSprite("BuildIcon");
            // Saves the build icon's starting size, so each adaptive resize fits the same box
            // rather than the previous sprite's size.
            buildWidth = buildIcon.width;
            buildHeight = buildIcon.height;
            numTxt = mBehavior.GetLabel("NumLabel");
        }

        public void Refresh(KnapsackItem item, RewardType type)
        {
            if (type == RewardType.Res)
            {
                buildIcon.gameObject.SetActive(false);
                resIcon.gameObject.SetActive(true);
                resIcon.spriteName = GlobalFormat.KnapsackItemFormat(item.GetItemType());
            }
            else if (type == RewardType.Build)
            {
                resIcon.gameObject.SetActive(false);
                buildIcon.gameObject.SetActive(true);
                buildIcon.spriteName = item.GetItemType().ToString();
                UIHelper.AdaptiveSprite(buildIcon, buildWidth, buildHeight);
            }
            // Example: 5 items show "X5". Other reward types still update the count but leave both
            // icons as they were.
            numTxt.text = string.Format("X{0}", item.GetNum());
        }
    }
}
