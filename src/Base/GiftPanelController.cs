/*
 * Shows a purchase dialog for one mall gift bundle, where the player picks a quantity and sees the
 * scaled rewards and total price. Create instantiates the GiftPanel prefab, and Init then reads
 * the MallConfig, sets the purchase cap and builds one row under resGrid for each reward item and
 * each building item. The add and reduce buttons change current, and OnRefresh recomputes the
 * price and every reward count from it. OnBuy runs a cost check and ConfirmBuy checks warehouse
 * space before sending the mall command. The server reply closes the panel and invokes the
 * caller's close callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Basic;

namespace Base
{
    public class GiftPanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "GiftPanel";

        private int mallID;
        private GiftConfig giftConfig;

        private UILabel title;
        private UILabel content;
        private UIGrid resGrid;
        private GameObject resPrefab;
        private GameObject buildPrefab;
        private UIRepeatButton addBtn;
        private UIRepeatButton reduceBtn;
        private UILabel input;
        private UIButton buyBtn;
        private UILabel costLabel;
        private UILabel costRedLabel;

        /// <summary>
        /// unitPrice is the per-gift price taken from config.Diamond; current is the chosen
        /// quantity, which OnAdd and OnReduce keep between 1 and buyMax.
        /// </summary>
        private int unitPrice;
        private int current;
        /// <summary>
        /// buyMax is the number of purchases still allowed; when the mall entry has no positive
        /// BuyLimit it falls back to defaultMax, which comes from the ShopBuyGiftMax config value.
        /// </summary>
        private int buyMax;
        private int defaultMax;

        private SystemDelegate.VoidDelegate OnCloseEvent;
        private List<KnapsackItemController> knapList = new List<KnapsackItemController>();
        private List<BuildingItemController> buildList = new List<BuildingItemController>();

        public GiftPanelController(LSharpBehavior behavior)
            : base(behavior)
        {
            title = behavior.GetLabel("Title");
            content = behavior.GetLabel("Content");

            resGrid = behavior.GetGrid("ResGrid");
            resPrefab = behavior.GetCtrl("ResItem");
            buildPrefab = behavior.GetCtrl("BuildItem");

            addBtn = behavior.GetCtrl("AddBtn").GetComponent<UIRepeatButton>();
            reduceBtn = behavior.GetCtrl("ReduceBtn").GetComponent<UIRepeatButton>();
            addBtn.longPressDuration = reduceBtn.longPressDuration = 0.5f;
            input = behavior.GetLabel("InputLabel");

            buyBtn = behavior.GetBtn("BuyBtn");
            costLabel = behavior.GetLabel("Cost_Num");
            costRedLabel = behavior.GetLabel("Cost_Num_Red");

            EventDelegate.Add(addBtn.onClick, OnAdd);
            EventDelegate.Add(reduceBtn.onClick, OnReduce);
            EventDelegate.Add(buyBtn.onClick, OnBuy);

            // The quantity starts at 1, and OnReduce never takes it below 1.
            current = 1;
            defaultMax = GameConfigValuesManager.Instance.GetIntValue("ShopBuyGiftMax");
        }

        /// <summary>
        /// Instantiates the GUI_PATH prefab, fetches its controller and runs Init with the mall
        /// entry and the callback that fires after a successful purchase.
        /// </summary>
        public static GiftPanelController Create(MallConfig config, SystemDelegate.VoidDelegate onClose)
        {
            GiftPanelController panel = LSharpHelper.GetLSharp<GiftPanelController>(AssetBundleLoad.Instance.CreateGameObject(GUI_PATH));
            panel.Init(config, onClose);
            return panel;
        }

        private void Init(MallConfig config, SystemDelegate.VoidDelegate onClose)
        {
                mallID = config.ID;
                OnCloseEvent = onClose;

                // Example: BuyLimit 5 with 2 already bought gives buyMax 3, while a BuyLimit of 0
                // or below uses defaultMax.
                if (config.BuyLimit <= 0)
                {
                    buyMax = defaultMax;
                }
                else
                {
                    buyMax = config.BuyLimit - MallManager.Instance.GetTimesByID(config.ID);
                }

                title.text = GlobalFormat.MallName(config.ID);
                content.text = GlobalFormat.MallDesc(config.ID);
                unitPrice = config.Diamond;

                // OnRefresh runs before any reward rows exist, so its loops are empty here and do
                // not touch giftConfig; the rows are then created with their per-gift counts,
                // which match current = 1.
                OnRefresh();

                giftConfig = GiftManager.Instance.GetGiftConfigByID(config.ProductId);
                // With no gift config no rows are added, so the loops in OnRefresh stay empty;
                // OnBuy checks giftConfig itself.
                if (giftConfig != null)
                {
                    GameObject obj;
                    KnapsackItemController controller;
                    foreach (KnapsackItem item in giftConfig.KnapReward.GetItems())
                    {
                        obj = NGUITools.AddChild(resGrid.gameObject, resPrefab);
                        obj.SetActive(true);
                        controller = LSharpHelper.GetLSharp<KnapsackItemController>(obj);
                        controller.Refresh(item, true);
                        knapList.Add(controller);
                    }

                    BuildingItemController bController;
                    // Building rewards use a separate prefab and controller but share the same
                    // grid, so the Reposition below lays out both kinds together.
                    foreach (KnapsackItem item in giftConfig.KnapReward.GetBuildItems())
                    {
                        obj = NGUITools.AddChild(resGrid.gameObject, buildPrefab);
                        obj.SetActive(true);
                        bController = LSharpHelper.GetLSharp<BuildingItemController>(obj);
                        bController.Refresh(item);
                        buildList.Add(bController);
                    }

                    resGrid.Reposition();
                }
        }

        private void OnAdd()
        {
            // Example: with buyMax 3, pressing add at 3 leaves current at 3 and skips the refresh.
            if (current + 1 <= buyMax)
            {
                ++current;
                OnRefresh();
            }
        }

        private void OnReduce()
        {
            if ((current - 1) > 0)
            {
                --current;
                OnRefresh();
            }
        }

        private void OnRefresh()
        {
            // The buttons are disabled at the bounds; if buyMax is below 1 the add button stays
            // disabled and current stays 1.
            addBtn.isEnabled = current < buyMax;
            reduceBtn.isEnabled = current > 1;

            // Reads the held count of item 102, the same item type OnBuy charges, to decide which
            // cost label to show.
            int diamond = KnapsackManager.Instance.GetItemNum(102);
            int cost = unitPrice * current;

            input.text = current + string.Empty;
            // Both labels get the same text but only one is enabled, the red one when the cost
            // exceeds the held amount. Example: unitPrice 30 and current 4 give 120, shown red if
            // the player holds 100.
            costLabel.text = costRedLabel.text = cost + string.Empty;
            costLabel.enabled = cost <= diamond;
            costRedLabel.enabled = !costLabel.enabled;

            foreach (KnapsackItemController itemController in knapList)
            {
                // Each row's count is its per-gift amount times the quantity, looked up by the
                // row's type; 50 per gift at current 3 shows 150.
                itemController.Refresh(itemController.ResType, giftConfig.KnapReward.GetItem(itemController.ResType).GetNum() * current);
            }

            foreach (BuildingItemController itemController in buildList)
            {
                itemController.Refresh(itemController.BuildType, giftConfig.KnapReward.GetBuildItem(itemController.BuildType).GetNum() * current);
            }
        }

        private void OnBuy()
        {
            if (giftConfig != null)
            {
                // The cost is item 102 for the whole quantity. ConfirmBuy is handed to CostCheck
                // and is also called straight away when CostCheck returns true.
                CostInfo cost = RuleInfo<CostInfo>.Create(KnapsackItem.Create(102, unitPrice * current));
                if (RewardManager.Instance.CostCheck(cost, true, ConfirmBuy)) ConfirmBuy();
            }
        }

        private void ConfirmBuy()
        {
            // Space is checked for the rewards scaled by current; if the check fails, nothing is
            // sent.
            if (WarehouseManager.Instance.CheckSpace(RuleInfo<RewardInfo>.Scale(giftConfig.KnapReward, current), true))
            {
                // The panel closes and OnCloseEvent fires only from the server callback, while the
                // sound below plays as soon as the command is sent.
                MallManager.Instance.SendMallCommand(mallID, current, delegate
                    {
                        GetComponent<UIComponent>().End();
                        if (OnCloseEvent != null) OnCloseEvent();
                    });
                AudioManager.Instance.PlaySound("business", null, false);
            }
        }
    }
}
