/*
 * Binds one row of a festival reward list. It shows an item's name and icon, the first cost of
 * that item from its resource config when there is one, and either an active button or a grayed
 * already-exchanged button. Clicking the active button passes the row's item type to the callback
 * given in Refresh.
 */
using System;

using UnityEngine;

namespace Base
{
    /// <summary>
    /// 节日活动兑换界面
    /// </summary>
    public class FestivalItem : LMonoBehaviour
    {
        private UILabel nameLabel;
        private UISprite resSpr;

        private UISprite costResSpr;
        private UILabel costNumLabel;

        /// <summary>
        /// Item type and amount from the last Refresh, read back by GetKnapType and GetKnapNum.
        /// </summary>
        private int knapId;
        private int knapNum;

        private GameObject normalBtn;
        private GameObject grayBtn;
        private UILabel grayLabel;

        private Action<int> onGet;

        public FestivalItem(LSharpBehavior behavior) : base(behavior)
        {
            nameLabel = behavior.GetLabel("ResName");
            resSpr = behavior.GetSprite("Res");
            costResSpr = behavior.GetSprite("CostRes");
            costNumLabel = behavior.GetLabel("CostNum");

            UIHelper.SetYellowBtnLabel(costNumLabel);

            normalBtn = behavior.GetCtrl("Btn");
            grayBtn = behavior.GetCtrl("GrayBtn");
            grayLabel = behavior.GetLabel("GrayLabel");
            grayLabel.text = LanguageTool.GetText("cityhall_already_exchange");
            UIHelper.SetGrayBtnLabel(grayLabel);

            EventDelegate.Add(behavior.GetBtn("Btn").onClick, OnGet);
        }

        /// <summary>
        /// btnState true shows the clickable button and false shows the gray one. The callback
        /// replaces any earlier one.
        /// </summary>
        public void Refresh(KnapsackItem knapItem, bool btnState, Action<int> onGetCallback)
        {
            knapId = knapItem.GetItemType();
            knapNum = knapItem.GetNum();
            nameLabel.text = GlobalFormat.KnapsackItemName(knapId);
            resSpr.spriteName = GlobalFormat.KnapsackItemFormat(knapId);
            var costConfig = ResourcesManager.Instance.GetResourcesConfigById(knapId);
            // Only items whose resource config lists a cost show the cost icon and amount, and the
            // first cost entry is the one used.
            var isBuildCost = costConfig.Cost.GetItems().Count > 0;
            costResSpr.enabled = costNumLabel.enabled = isBuildCost;
            if (isBuildCost)
            {
                var costItem = costConfig.Cost.GetItems()[0];
                costResSpr.spriteName = GlobalFormat.KnapsackItemFormat(costItem.GetItemType());
                costNumLabel.text = costItem.GetNum().ToString();
            }
            onGet = onGetCallback;

            SetBtn(btnState);
               
        }

        /// <summary>
        /// Lets the owner flip the button after a claim without rebinding the item.
        /// </summary>
        public void RefershBtn(bool state)
        {
            SetBtn(state);
        }

        private void SetBtn(bool state)
        {
            normalBtn.SetActive(state);
            grayBtn.SetActive(!state);
        }


        public int GetKnapType()
        {

            return knapId;
        }

        public int GetKnapNum()
        {
            return knapNum;
        }

        private void OnGet()
        {
            // There is no callback until Refresh has run, so earlier clicks do nothing.
            if (onGet != null)
            {
                onGet(knapId);
            }
        }
    }
}
