/*
 * A list item for one trade-island treasure: it shows the treasure's icon, name and cost, and
 * handles buying it and paying to clear its cooldown. Init must run before the buttons or the cost
 * grid are used, because it stores the treasure that the click handlers and the grid callback
 * read. Purchases and cooldown clears go through TradeIslandPanelController.Instance.
 */
using UnityEngine;
using Basic;

namespace Base
{
    public class TradeIslandTreasureController : TradeIslandItemController
    {
        #region UI

        UISprite resIcon;
        UISprite buildIcon;
        UIGridEx costGrid;
        UIButton buyBtn;

        #endregion

        TreasureInfo treaInfo;

        public TradeIslandTreasureController(LSharpBehavior behavior) : base(behavior)
        {
            resIcon = mBehavior.GetSprite("ResIcon");
            buildIcon = mBehavior.GetSprite("BuildIcon");

            costGrid = mBehavior.GetChildComponent<UIGridEx>("CostList");
            costGrid.onInitializeItem = OnInitializeCost;

            buyBtn = mBehavior.GetBtn("BuyBtn");
            EventDelegate.Add(buyBtn.onClick, OnBuyBtnClick);
            var lbl = mBehavior.GetLabel("BuyBtn_Label");
            lbl.text = LanguageTool.GetText(LanguageTradeIslandKeys.trade_island_buy);
            UIHelper.SetYellowBtnLabel(lbl);
        }

        #region 初始化

        /// <summary>
        /// favor is passed on to the base Refresh. Buildings use the building sprite, Box treasures
        /// take their icon and name from the drop config, and every other type is shown as a
        /// knapsack item.
        /// </summary>
        public void Init(int favor, TreasureInfo info)
        {
            this.info = info;
            treaInfo = info;

            if (treaInfo.Config.Type == TreasureType.Building)
            {
                resIcon.gameObject.SetActive(false);
                buildIcon.gameObject.SetActive(true);
                buildIcon.spriteName = GlobalFormat.BuildingTypeFormat(treaInfo.Config.ID);
                UIHelper.AdaptiveSprite(buildIcon, 100, 100);
                nameLabel.text = LanguageTool.GetText(GlobalFormat.MapWidgetFormat(MapWidgetType.Building, treaInfo.Config.ID));
            }
            else
            {
                resIcon.gameObject.SetActive(true);
                buildIcon.gameObject.SetActive(false);

                if (treaInfo.Config.Type == TreasureType.Box)
                {
                    DropConfig config = DropManager.Instance.GetConfig(treaInfo.Config.ID);
                    resIcon.spriteName = config.Icon;
                    resIcon.MakePixelPerfect();
                    nameLabel.text = config.Name;
                }
                else
                {
                    resIcon.spriteName = GlobalFormat.KnapsackItemFormat(treaInfo.Config.ID);
                    UIHelper.AdaptiveSprite(resIcon, 100, 100);
                    nameLabel.text = GlobalFormat.KnapsackItemName(treaInfo.Config.ID);
                }
            }

            // Sizes the grid to the number of cost items. OnInitializeCost then fills each slot by
            // index from the same list.
            costGrid.Resize(treaInfo.Config.Cost.GetItems().Count);

            Refresh(favor);
        }
        #endregion

        #region 清理CD
        protected override void OnClearCdBtnClick()
        {
            // The dialog is priced from the remaining time. On confirm, the cost is worked out
            // again from the remaining time at that moment, so it can differ from the shown price.
            // ClearTreasureCD is handed to CostCheck as a callback and is also called directly
            // when CostCheck returns true.
            BuyPanelController.CreateDiamondTime(LanguageTool.GetText("trade_island_item_clear_cd"), TimeCostType.TradeIslandTreasure, (int)info.RemainingTime(), () =>
                {
                    CostInfo cost = TimeCostManager.Instance.GetCostByTime(TimeCostType.TradeIslandTreasure, (int)info.RemainingTime());
                    if (RewardManager.Instance.CostCheck(cost, true, () =>
                        {
                            TradeIslandPanelController.Instance.ClearTreasureCD(treaInfo, null);
                        }))
                    {
                        TradeIslandPanelController.Instance.ClearTreasureCD(treaInfo, null);
                    }
                });
        }

        protected override void RefreshClearCost(int remaining)
        {
            CostInfo cost = TimeCostManager.Instance.GetCostByTime(TimeCostType.TradeIslandTreasure, remaining);
            // Only the first cost item is shown. An empty cost leaves the previous display
            // unchanged.
            if (cost.GetItems().Count > 0)
            {
                clearCost.RefreshCost(cost.GetItems()[0]);
            }
        }

        #endregion

        #region 购买

        void OnBuyBtnClick()
        {
            // Only Res treasures need warehouse room for one unit. Buildings and boxes skip this
            // check.
            if (treaInfo.Config.Type == TreasureType.Res && !WarehouseManager.Instance.CheckSpace(KnapsackItem.Create(treaInfo.Config.ID, 1), true))
            {
                return;
            }

            // On a successful purchase StartCD restarts the cooldown display. The buy button's
            // transform is the anchor for reward effects.
            if (RewardManager.Instance.CostCheck(treaInfo.Config.Cost, true, () =>
                {
                    TradeIslandPanelController.Instance.BuyTreasure(treaInfo, StartCD, buyBtn.transform);
                }))
	        {
                TradeIslandPanelController.Instance.BuyTreasure(treaInfo, StartCD, buyBtn.transform);
	        }
        }

        void OnInitializeCost(GameObject obj, int index)
        {
            KnapsackItemController ctrl = LSharpHelper.GetLSharp<KnapsackItemController>(obj);
            ctrl.RefreshCost2(treaInfo.Config.Cost.GetItems()[index], true);
        }

        #endregion
    }
}
