/*
 * UI for one resource slot on top of the shared locked, cooldown and normal handling. Init fills
 * the icon, name, item effect and the first cost item, then calls Refresh. Buying first checks
 * warehouse space for one unit, then checks the cost, then asks the panel to buy with StartCD as
 * the success callback. Clearing the cooldown follows the same flow as the order slot, priced by
 * the TradeIslandRes time-cost type.
 */
using Basic;
namespace Base
{
    public class TradeIslandResController : TradeIslandItemController
    {
        private UISprite icon;
        private KnapsackItemController costCtrl;
        private UIButton buyBtn;
        private TradeIslandResInfo resInfo;
        private KnapsackItemEffect effect;
        public TradeIslandResController(LSharpBehavior behavior) : base(behavior)
        {
            icon = mBehavior.GetSprite("ResIcon");
            effect = KnapsackItemEffect.Create(icon);
            costCtrl = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("Cost"));
            buyBtn = mBehavior.GetBtn("BuyBtn");
            EventDelegate.Add(buyBtn.onClick, OnBuyBtnClick);
            UILabel unLockLabel = mBehavior.GetLabel("BuyBtn_Label");
            unLockLabel.text = LanguageTool.GetText(LanguageTradeIslandKeys.trade_island_buy);
            UIHelper.SetYellowBtnLabel(unLockLabel);
        }

        public void Init(int favor, TradeIslandResInfo info)
        {
            this.info = info;
            this.resInfo = info;
            icon.spriteName = GlobalFormat.KnapsackItemFormat(resInfo.Config.ID);
            
            nameLabel.text = GlobalFormat.KnapsackItemName(resInfo.Config.ID);
            effect.ShowEffect(resInfo.Config.ID);
            costCtrl.normalColor = ColorType.BlueOutline;
            // Only the first cost item is shown, so the config's cost must have at least one item.
            costCtrl.RefreshCost(resInfo.Config.Cost.GetItems()[0], false);
            Refresh(favor);
        }

        protected override void OnClearCdBtnClick()
        {
            // When the dialog is confirmed, the cost is priced again from the remaining time at
            // that moment.
            BuyPanelController.CreateDiamondTime(LanguageTool.GetText("trade_island_item_clear_cd"), TimeCostType.TradeIslandRes,
                (int)info.RemainingTime(), delegate
                {
                    CostInfo cost = TimeCostManager.Instance.GetCostByTime(TimeCostType.TradeIslandRes, (int)info.RemainingTime());
                    // ClearResCD is passed as the callback and is also called directly when
                    // CostCheck returns true.
                    if (RewardManager.Instance.CostCheck(cost, true, delegate
                    {
                        TradeIslandPanelController.Instance.ClearResCD(resInfo);
                    }))
                    {
                        TradeIslandPanelController.Instance.ClearResCD(resInfo);
                    }
                });
        }

        protected override void RefreshClearCost(int remaining)
        {
            CostInfo cost = TimeCostManager.Instance.GetCostByTime(TimeCostType.TradeIslandRes, remaining);
            if (cost.GetItems().Count > 0)
            {
                clearCost.RefreshCost(cost.GetItems()[0], false);
            }
        }

        private void OnBuyBtnClick()
        {
            // Space is checked for exactly one unit of this resource id before any cost is
            // checked.
            if (!WarehouseManager.Instance.CheckSpace(KnapsackItem.Create(resInfo.Config.ID, 1), true))
            {
                return;
            }
            if (!RewardManager.Instance.CostCheck(resInfo.Config.Cost, true, delegate { TradeIslandPanelController.Instance.BuyRes(resInfo, StartCD, buyBtn.transform); }))
            {
                return;
            }
            // StartCD is passed as the success callback, so the countdown starts only after the
            // purchase succeeds.
            TradeIslandPanelController.Instance.BuyRes(resInfo, StartCD, buyBtn.transform);
        }
    }
}
