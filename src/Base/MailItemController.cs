/*
 * One slot in the mail reward grid. Refresh shows either a building icon with its count, or hands
 * the type and count to a KnapsackItemController for any other item. Pressing the slot shows a
 * detail popup and releasing it hides the popup. Type -1 and the coin, diamond, medal and
 * experience types get no popup.
 */
using Basic;
namespace Base
{
    using UnityEngine;

    public class MailItemController : LMonoBehaviour
    {
        #region Fields

        private UISprite buildIcon;
        private UILabel buildNum;
        private KnapsackItemController reward;
        /// <summary>
        /// Set by Refresh and read by OnIconPress.
        /// </summary>
        private MailRewardInfo rewardInfo;

        #endregion Fields

        #region Constructors

        public MailItemController(LSharpBehavior behavior) : base(behavior)
        {
            buildIcon = mBehavior.GetSprite("BuildingIcon");
            buildNum = mBehavior.GetLabel("BuildNum");
            UIHelper.SetBrownLabel(buildNum);
            reward = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("Reward"));
            UIEventListener.Get(gameObject).onPress = OnIconPress;
        }

        #endregion Constructors

        #region Methods

        public void Refresh(MailRewardInfo info)
        {
            rewardInfo = info;
            if (rewardInfo.IsBuilding)
            {
                reward.gameObject.SetActive(false);
                // Building sprites are named after the converted type number.
                buildIcon.spriteName = info.Type.ToString();
                // MakePixelPerfect applies the sprite's native size, and both sides are then
                // halved. For example, 200 by 160 becomes 100 by 80, and integer division drops
                // any odd remainder.
                buildIcon.MakePixelPerfect();
                buildIcon.height = buildIcon.height / 2;
                buildIcon.width = buildIcon.width / 2;
                buildIcon.gameObject.SetActive(true);
                buildNum.gameObject.SetActive(true);
                buildNum.text = info.Num.ToString();
            }
            else
            {
                reward.gameObject.SetActive(true);
                buildIcon.gameObject.SetActive(false);
                buildNum.gameObject.SetActive(false);
                reward.Refresh(KnapsackItem.Create(info.Type, info.Num));
            }
        }

        private void OnIconPress(GameObject obj, bool isPress)
        {
            // Type -1 gets no popup.
            if (rewardInfo.Type == -1)
            {
                return;
            }
            if (rewardInfo.Type == (int)BaseKnapsackType.Coin
                || rewardInfo.Type == (int)BaseKnapsackType.Diamond
                || rewardInfo.Type == (int)BaseKnapsackType.Medal
                || rewardInfo.Type == (int)BaseKnapsackType.Exp)
            {
                return;
            }
            // The press shows the detail and the release hides it, so the popup lasts only while
            // held.
            if (isPress)
            {
                if (rewardInfo.IsBuilding)
                {
                    ItemDetailController.ShowBuildDetail(gameObject, rewardInfo.Type);
                }
                else
                {
                    ItemDetailController.ShowResDetail(gameObject, rewardInfo.Type, ItemDetailController.ItemDetailType.Reward);
                }
            }
            else
            {
                ItemDetailController.Hide();
            }
        }

        #endregion Methods
    }
}
