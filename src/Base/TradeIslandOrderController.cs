/*
 * UI for one order slot on top of the shared locked, cooldown and normal handling. Init stores the
 * order info, writes a numbered name to the three name labels and then calls Refresh. The normal
 * view lists the cost items and reward items. The reward grid has one extra cell showing a favor
 * icon. Holding the reward button makes pressTime grow, and releasing it makes pressTime shrink;
 * the current value picks which of five page objects is visible and where the reward panel's clip
 * region sits. Completing, refreshing and clearing the cooldown all go through
 * TradeIslandPanelController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Basic;

namespace Base
{
    public class TradeIslandOrderController : TradeIslandItemController
    {
        private UIButton refreshBtn;
        private UIGridEx costGrid;
        private UIButton getBtn;
        private UIButton rewardBtn;
        private UIPanel rewardPanel;
        private UIGridEx rewardGrid;

        /// <summary>
        /// Five page objects, stepped through in list order as pressTime grows by aniStepTime per
        /// page.
        /// </summary>
        private List<GameObject> turnPage = new List<GameObject>();

        private UILabel cdNameLabel;
        private UILabel closeNameLabel;

        private TradeIslandOrderInfo orderInfo;
        private float aniStepTime;
        private float pressTime;
        private Coroutine _rewardAniCoroutine;
        public TradeIslandOrderController(LSharpBehavior behavior) : base(behavior)
        {
            refreshBtn = mBehavior.GetBtn("RefreshBtn");
            costGrid = mBehavior.GetChildComponent<UIGridEx>("CostList");
            costGrid.onInitializeItem = OnInitializeCostItem;
            getBtn = mBehavior.GetBtn("GetBtn");
            rewardBtn = mBehavior.GetBtn("ShowRewardBtn");
            turnPage.Add(mBehavior.GetCtrl("NormalPanel_Ani_0"));
            turnPage.Add(mBehavior.GetCtrl("NormalPanel_Ani_1"));
            turnPage.Add(mBehavior.GetCtrl("NormalPanel_Ani_2"));
            turnPage.Add(mBehavior.GetCtrl("NormalPanel_Ani_3"));
            turnPage.Add(mBehavior.GetCtrl("NormalPanel_Ani_4"));
            rewardPanel = mBehavior.GetPanel("RewardPanel");
            rewardGrid = mBehavior.GetChildComponent<UIGridEx>("Reward_List");
            rewardGrid.onInitializeItem = OnInitializeRewardItem;

            EventDelegate.Add(refreshBtn.onClick, OnRefreshBtnClick);
            EventDelegate.Add(getBtn.onClick, OnGetBtnClick);

            UIEventListener.Get(rewardBtn.gameObject).onPress += OnRewardBtnPress;
            rewardBtn.GetComponent<UILabel>().text = LanguageTool.GetText(LanguageTradeIslandKeys.reward);
            UILabel getLabel = mBehavior.GetLabel("GetBtn_Label");
            getLabel.text = LanguageTool.GetText(LanguageTradeIslandKeys.trade_island_get);
            UIHelper.SetYellowBtnLabel(getLabel);
            mBehavior.GetLabel("Reward_Title").text = LanguageTool.GetText(LanguageTradeIslandKeys.get_reward);
            mBehavior.GetLabel("CD_DescLabel").text = LanguageTool.GetText(LanguageTradeIslandKeys.trade_island_cd_desc);

            aniStepTime = mBehavior.GetFloat("stepTime");

            cdNameLabel = mBehavior.GetLabel("NameLabel_CD");
            UIHelper.SetBrownLabel(cdNameLabel);
            closeNameLabel = mBehavior.GetLabel("NameLabel_Close");
            UIHelper.SetDarkGreenLabel(closeNameLabel);
            UIHelper.SetDarkGreenLabel(nameLabel);
        }

        public void Init(int favor, TradeIslandOrderInfo info, int index)
        {
            this.info = info;
            this.orderInfo = info;
            // The same text goes to the normal, cooldown and locked name labels, with the index
            // shown 1-based.
            string name = closeNameLabel.text = cdNameLabel.text = nameLabel.text = string.Format(LanguageTool.GetText(LanguageTradeIslandKeys.trade_island_order_name), index + 1);
            Refresh(favor);
        }

        protected override void OnClearCdBtnClick()
        {
            // When the dialog is confirmed, the cost is priced again from the remaining time at
            // that moment.
            BuyPanelController.CreateDiamondTime(LanguageTool.GetText("trade_island_item_clear_cd"), TimeCostType.TradeIslandOrder, (int)info.RemainingTime(), delegate
            {
                CostInfo cost = TimeCostManager.Instance.GetCostByTime(TimeCostType.TradeIslandOrder, (int)info.RemainingTime());
                // The same ClearOrderCD call is passed as the CostCheck callback and is also made
                // directly when CostCheck returns true. When it returns false, nothing more is
                // done here.
                if (RewardManager.Instance.CostCheck(cost, true, delegate
                    {
                        TradeIslandPanelController.Instance.ClearOrderCD(orderInfo);
                    }))
                {
                    TradeIslandPanelController.Instance.ClearOrderCD(orderInfo);
                }
            });
        }

        protected override void RefreshClearCost(int remaining)
        {
            // Only the first cost item is shown; a time outside every cost band shows none.
            CostInfo cost = TimeCostManager.Instance.GetCostByTime(TimeCostType.TradeIslandOrder, remaining);
            if (cost.GetItems().Count > 0)
            {
                clearCost.RefreshCost(cost.GetItems()[0], false);
            }
        }

        protected override void RefreshNormal()
        {
            // An order with no cost items gets its cooldown cleared, and RefreshNormal is passed
            // as the completion callback so this check runs again with the new data.
            if (orderInfo.Cost.GetItems().Count == 0)
            {
                TradeIslandPanelController.Instance.ClearOrderCD(orderInfo, RefreshNormal);
                return;
            }
            base.RefreshNormal();
            
            costGrid.Resize(orderInfo.Cost.GetItems().Count);
            // The extra cell after the reward items is filled by OnInitializeRewardItem with the
            // favor icon.
            rewardGrid.Resize(orderInfo.Reward.GetItems().Count + 1);
            pressTime = 0;
            // With pressTime at 0, the do-while in _RewardAni runs once, shows page 0 and stops.
            _rewardAniCoroutine = TradeIslandPanelController.Instance.StartCoroutine(_RewardAni(-1));
        }

        private void OnInitializeCostItem(GameObject obj, int index)
        {
            LSharpHelper.GetLSharp<KnapsackItemController>(obj).RefreshCost2(orderInfo.Cost.GetItems()[index]);
        }

        private void OnInitializeRewardItem(GameObject obj, int index)
        {
            KnapsackItemController knapsackItem =
                LSharpHelper.GetLSharp<KnapsackItemController>(obj);
            if (index < orderInfo.Reward.GetItems().Count)
            {
                knapsackItem.Refresh(orderInfo.Reward.GetItems()[index]);
            }
            else
            {
                // Indexes past the reward items land here, which is only the one extra cell.
                knapsackItem.icon.spriteName = "favorability";
                knapsackItem.numTxt.text = "1";
            }
        }

        private void OnRefreshBtnClick()
        {
            // StartCD is passed as the success callback, so the cooldown view starts once the
            // refresh succeeds.
            TradeIslandPanelController.Instance.RefreshOrder(orderInfo, StartCD);
        }

        private void OnGetBtnClick()
        {
            // Same pattern as clearing the cooldown: completion goes through the callback when
            // CostCheck fails, and is made directly when it passes.
            if (!RewardManager.Instance.CostCheck(orderInfo.Cost, true, delegate { TradeIslandPanelController.Instance.CompletedOrder(orderInfo, getBtn.transform); }))
            {
                return;
            }
            TradeIslandPanelController.Instance.CompletedOrder(orderInfo, getBtn.transform);
        }

        private void OnRewardBtnPress(GameObject obj, bool press)
        {
            // The button's label is hidden while the button is held down.
            rewardBtn.GetComponent<UILabel>().enabled = !press;
            if (_rewardAniCoroutine != null)
            {
                StopCoroutine(_rewardAniCoroutine);
            }
            if (press)
            {
                _rewardAniCoroutine = StartCoroutine(_RewardAni(1));
            }
            else
            {
                // Caps pressTime at the full animation length, so the reverse animation starts
                // from the last page without a dead interval. For example, stepTime 0.1 with five
                // pages caps it at 0.5.
                pressTime = Mathf.Min(pressTime, aniStepTime * turnPage.Count);
                _rewardAniCoroutine = StartCoroutine(_RewardAni(-1));
            }
        }

        private void HideAniObj()
        {
            // For example, pressTime 0.25 with stepTime 0.1 gives index 2. Anything at or past 0.5
            // is clamped to 4.
            int index = Mathf.FloorToInt(pressTime / aniStepTime);
            index = Mathf.Min(index, turnPage.Count - 1);
            turnPage[index].transform.localScale = Vector3.one;
            for (int i = 0; i < turnPage.Count; i++)
            {
                turnPage[i].transform.localScale = i == index ? Vector3.one : Vector3.zero;
            }

            // The clip region's y moves to the visible page's local y, and clipOffset is reset, so
            // only that page's area is shown.
            rewardPanel.baseClipRegion = new Vector4(rewardPanel.baseClipRegion.x, turnPage[index].transform.localPosition.y,
                rewardPanel.baseClipRegion.z, rewardPanel.baseClipRegion.w);
            rewardPanel.clipOffset = Vector2.zero;
        }

        private IEnumerator _RewardAni(int val)
        {
            // A do-while runs at least one frame. With val 1 it keeps going while pressTime stays
            // positive, which lasts until the release stops it. With -1 it runs until pressTime
            // reaches 0.
            do 
            {
                pressTime += Time.deltaTime * val;
                if (pressTime < 0)
                {
                    pressTime = 0;
                }
                HideAniObj();
                yield return null;
            } while (pressTime > 0);
        }
    }
}
