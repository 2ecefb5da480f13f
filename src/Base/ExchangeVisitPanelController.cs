/*
 * Shows the exchange building of a player being visited, as shelves of three slots the visitor can
 * buy from. Create loads the panel and calls Refresh, which stores the data, shows the building
 * name, builds the slots once through InitCell and then subscribes to data.onCellChange; OnDestroy
 * removes that subscription. Later cell changes update the existing items by index instead of
 * rebuilding them. Buying checks coins, confirms through BuyPanelController, then sends an NPC buy
 * or a player buy command, depending on what is being visited.
 */
namespace Base
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class ExchangeVisitPanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "ExchangeVisitPanel";

        private ExchangeBuildingData data;
        private ExchangeBuilding exchangeBuild;

        private UILabel titleLabel;

        private GameObject infoRoot;
        private UIGrid grid;
        private GameObject shelfObj;

        /// <summary>
        /// Item views in slot order, blank placeholders included, so OnCellChange can update them
        /// by index.
        /// </summary>
        private List<GoodsBuyItem> itemList = new List<GoodsBuyItem>();

        public ExchangeVisitPanelController(LSharpBehavior behavior) :base(behavior)
        {
            mBehavior.GetTextPair("Info_Top_HeadLine_label").Replace("friend_exchange_title");
            titleLabel = mBehavior.GetLabel("Info_Top_HeadLine_label");
            UIHelper.SetDarkGreenLabel(titleLabel);
            infoRoot = behavior.GetCtrl("Info_Sell");
            infoRoot.SetActive(true);
            grid = behavior.GetGrid("Info_Sell_Grid");
            shelfObj = behavior.GetCtrl("ShelfItem");
            UIRoleController ctrl = UIRoleController.GetModelCtrl(behavior.GetCtrl("BG_Bottom_Anim"));
            ctrl.Init(4005);
            // The model loops the first entry; onClickFinish is pointed at PlayNextAnim, so a
            // finished click moves it through the list.
            ctrl.animList = new List<string>() { "idle", "finish" };
            ctrl.PlayLoopAnim(ctrl.animList[0]);
            ctrl.onClickFinish = ctrl.PlayNextAnim;
        }

        public static void Create(ExchangeBuildingData exchangeData)
        {
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            LSharpHelper.GetLSharp<ExchangeVisitPanelController>(go).Refresh(exchangeData);
        }

        public string Title
        {
            set
            {
                if (titleLabel != null)
                {
                    titleLabel.text = value;
                }
            }
        }

        private void Refresh(ExchangeBuildingData exchangeData)
        {
            data = exchangeData;
            // The building's behaviour must be an ExchangeBuilding, or this cast throws
            // InvalidCastException.
            exchangeBuild = (ExchangeBuilding)exchangeData.build.bd;
            mBehavior.GetLabel("BG_Top_Anim_Title").text = data.build.config.Name;
            InitCell();
            // Subscribed after InitCell, so the handler always finds the items already built.
            data.onCellChange += OnCellChange;
        }

        private void InitCell()
        {
            UIGrid itemGrid = null;
            int count = 0;
            foreach (ExchangeBuildingData.Cell cell in data.CellList)
            {
                // The first locked cell ends the listing; every slot after it, up to MaxQueue,
                // gets a placeholder.
                if (cell.State == ExchangeState.Lock)
                {
                    break;
                }
                if (count % 3 == 0)
                {
                    GameObject shelf = NGUITools.AddChild(grid.gameObject, shelfObj);
                    shelf.SetActive(true);
                    itemGrid = shelf.GetComponentInChildren<UIGrid>();
                }
                AddGoodsItem(itemGrid.gameObject, cell);
                itemGrid.Reposition();
                count++;
            }
            // Example: MaxQueue 9 with 4 unlocked cells gives 4 real items and 5 null ones, which
            // GoodsBuyItem hides; shelves open at counts 0, 3 and 6, so there are 3.
            for (; count < data.build.config.MaxQueue; count++)
            {
                if (count % 3 == 0)
                {
                    GameObject shelf = NGUITools.AddChild(grid.gameObject, shelfObj);
                    shelf.SetActive(true);
                    itemGrid = shelf.GetComponentInChildren<UIGrid>();
                }
                AddGoodsItem(itemGrid.gameObject, null);
                itemGrid.Reposition();
            }
            grid.Reposition();
        }

        private void OnCellChange()
        {
            int count = 0;
            foreach (ExchangeBuildingData.Cell cell in data.CellList)
            {
                if (cell.State == ExchangeState.Lock)
                {
                    break;
                }
                // itemList holds MaxQueue items, so a cell unlocked later maps onto a placeholder,
                // which Refresh with a non-null cell shows again.
                if (count < itemList.Count)
                {
                    itemList[count].Refresh(cell, FriendManager.Instance.BaseVisitInfo.GpId);
                }
                count++;
            }
        }

        private void AddGoodsItem(GameObject parent, ExchangeBuildingData.Cell cell)
        {
            GoodsBuyItem goods = GoodsBuyItem.Create(parent, cell, FriendManager.Instance.BaseVisitInfo.GpId);
            goods.onClick = OnBuy;
            itemList.Add(goods);
        }

        private void OnBuy(ExchangeBuildingData.Order order)
        {
            var cost = RuleInfo<CostInfo>.Create(KnapsackItem.Create((int)BaseKnapsackType.Coin, order.Price));
            var moneyCheck = RewardManager.Instance.CostCheck(cost, true, ()=> CheckBuy(order));
            if(moneyCheck)
                CheckBuy(order);
        }

        private void CheckBuy(ExchangeBuildingData.Order order)
        {
            CostInfo cost = new CostInfo();
            cost.AddItem(KnapsackItem.Create((int)BaseKnapsackType.Coin, order.Price));
            BuyPanelController.Create(LanguageTool.GetText(LanguageExchangeKeys.exchange_buy_tip), cost, () =>
            {
                // An NPC seller is addressed by the role id mapped from GpId plus the column; a
                // player order also needs its AddTime.
                if(FriendManager.Instance.IsVisitNpc())
                    exchangeBuild.SendBuyNpcOrder(data, FriendManager.Instance.GetRoleId(order.GpId), order.ColumnId);
                else
                    exchangeBuild.SendBuyOrderCommand(data, order.GpId, order.ColumnId, order.AddTime);
            });
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            data.onCellChange -= OnCellChange;
        }
    }
}
