/*
 * Runs the buy tab of an exchange building: a row of resource-type filter buttons, shelves of up
 * to three order items each, and a countdown to the next order refresh with a diamond price for
 * refreshing early. Init wires the controls and subscribes to data.onRefreshOrder, and Clear
 * removes that subscription. Open builds the filter buttons, shows or requests orders, and starts
 * a tick task that Close stops. Order lists from the data event, from Open and from the filter
 * buttons all pass through OnRefreshOrderList, which rebuilds the shelves and sets up the scroll
 * view. Buying checks warehouse space and coins, then confirms through BuyPanelController before
 * calling master.OnBuyOrder.
 */
namespace Base
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Holoville.HOTween;
    using Holoville.HOTween.Core;

    public class ExchangeBuyPanel : ExchangeTabPanel
    {
        private UIGrid btnGrid;
        private UIScrollView buySrollView;
        /// <summary>
        /// The grid is placed this far above its resting position on the first fill and then
        /// tweened back down by the same amount.
        /// </summary>
        private Vector3 dropOffset = new Vector3(0, 500, 0);
        /// <summary>
        /// Resting local position of the grid, captured in Init; OnChange snaps the grid back here
        /// if it kills a running drop tween.
        /// </summary>
        private Vector3 buyGridPos;
        private GameObject shelfObj;
        private GameObject btnPrefab;
        private GameObject refreshObj;
        private UILabel refreshLabel;
        private UILabel diamondRefreshLabel;
        private int diamondRefreshCost;
        private int refreshTime;
        private Task task;
        /// <summary>
        /// Stops OnTick from requesting new orders on every tick once the countdown reaches zero;
        /// OnRefreshOrderList clears it when a list arrives.
        /// </summary>
        private bool isSend;
        /// <summary>
        /// Shelves that hold orders after the last rebuild; padding shelves are not counted. The
        /// scroll view is enabled only when this exceeds three.
        /// </summary>
        private int shelfCount;

        /// <summary>
        /// Only the first list shown gets the drop tween; neither Open nor Close resets this, so
        /// later opens skip it.
        /// </summary>
        private bool first = true;

        /// <summary>
        /// Rebuilt on every refresh; Dictionary.Add throws if the same order object appears twice
        /// in one list.
        /// </summary>
        private Dictionary<ExchangeBuildingData.Order, GoodsBuyItem> itemDic = new Dictionary<ExchangeBuildingData.Order, GoodsBuyItem>();

        public UIGrid BuyGrid { get; private set; }

        protected override void Init(LSharpBehavior behavior)
        {
            base.Init(behavior);
            infoRoot = behavior.GetCtrl("Info_Buy");

            btnGrid = behavior.GetGrid("Info_Buy_Btn_Grid");
            buySrollView = behavior.GetScrollView("Info_Buy_ScrollView");
            BuyGrid = behavior.GetGrid("Info_Buy_Grid");
            buyGridPos = BuyGrid.transform.localPosition;
            shelfObj = behavior.GetCtrl("ShelfItem");
            refreshObj = behavior.GetCtrl("Info_Top_Refresh");
            // Stays hidden until OnTick sees a positive EndTime.
            refreshObj.SetActive(false);
            // The diamond cost and the refresh period are the two inputs GetCostNum prorates.
            diamondRefreshCost = GameConfigValuesManager.Instance.GetIntValue("ExchangeRefreshCostMoney");
            refreshTime = GameConfigValuesManager.Instance.GetIntValue("ExchangeRefreshTime");
            refreshLabel = behavior.GetLabel("Info_Top_Refresh_Text");
            diamondRefreshLabel = behavior.GetLabel("Info_Top_Refresh_Num");
            UIHelper.SetPurpleBtnLabel(diamondRefreshLabel);
            EventDelegate.Add(behavior.GetBtn("Info_Top_Refresh_Btn").onClick, OnRefreshBtnClick);
            btnPrefab = behavior.GetCtrl("ResBtnItem");

            // Paired with the removal in Clear.
            data.onRefreshOrder += OnRefreshOrderList;
        }

        public override void Open()
        {
            infoRoot.SetActive(true);
            // Old buttons are destroyed first, so opening the tab again does not stack a second
            // set.
            NGUITools.DestroyChildren(btnGrid.transform);

            // Makes buttons for resource types 1 to 4; the title starts at type 0, shown together
            // with the full, unfiltered order list.
            for (int i = 1; i < 5; i++)
            {
                GameObject go = NGUITools.AddChild(btnGrid.gameObject, btnPrefab);
                go.SetActive(true);
                ResBtnItem resBtn = LSharpHelper.GetLSharp<ResBtnItem>(go);
                resBtn.Refresh(i);
                resBtn.onChange = OnChange;
            }
            btnGrid.Reposition();
            master.Title = GlobalFormat.ResourcesTypeName(0);
            // A deadline that has passed means the cached orders are stale, so new ones are
            // requested with false, while the paid path in FastRefreshOrder passes true. Otherwise
            // the cached list is drawn at once.
            if(data.EndTime <= GameManager.GetInstance().GetCurrentTime())
                master.GetOrderInfo(false);
            else
                OnRefreshOrderList(data.orderList);

            task = master.CreateTimeTask(0, 1, OnTick);
            task.Start();
            // Calling OnTick directly fills the countdown and cost labels before the task's first
            // tick.
            OnTick();
        }

        private bool OnTick()
        {
            if (data.EndTime > 0)
            {
                refreshObj.SetActive(true);
                // Goes negative once the deadline passes; the label clamps it to zero, and the
                // request below fires.
                int second = (int)(data.EndTime - GameManager.GetInstance().GetCurrentTime());
                refreshLabel.text = LanguageTool.GetText("exchange_refresh", Timer.GetFormatTime(Mathf.Max(0, second), true));
                diamondRefreshLabel.text = GetCostNum().ToString();
                // Requests the new list only once per expiry; isSend stays set until
                // OnRefreshOrderList runs.
                if(second <= 0 && !isSend)
                {
                    isSend = true;
                    master.GetOrderInfo(false);
                }
            }
            return true;
        }

        public override void Close()
        {
            infoRoot.SetActive(false);
            refreshObj.SetActive(false);
            // task is still null if Close runs before any Open.
            if (task != null && task.running)
            {
                task.Stop();
            }
        }

        private void OnRefreshOrderList(List<ExchangeBuildingData.Order> orderList)
        {
            isSend = false;
            OnRefreshOrder(orderList);
            if (first)
            {
                first = false;
                BuyGrid.transform.localPosition = buyGridPos + dropOffset;
                // Example: with buyGridPos (0, -100, 0), the grid starts at (0, 400, 0) and eases
                // back to (0, -100, 0) over 0.5 s after a 0.1 s delay.
                HOTween.To(BuyGrid.transform, .5f, new TweenParms().Prop("localPosition", BuyGrid.transform.localPosition - dropOffset).Ease(EaseType.EaseOutBack).Delay(.1f)
                    .OnComplete(delegate { buySrollView.ResetPosition(); buySrollView.enabled = shelfCount > 3; }));
            }
            else
            {
                buySrollView.ResetPosition();
                buySrollView.enabled = shelfCount > 3;
            }
        }

        private void OnRefreshBtnClick()
        {
            // Shows the cost at click time; OnConfirm computes it again, so the amount charged
            // follows the time of confirmation.
            ConfirmDlg.CreateConfirmWithCanelBtn(OnConfirm, null, LanguageTool.GetText(LanguageExchangeKeys.exchange_refresh_confirm, GetCostNum()));
        }

        private void OnConfirm(GameObject go)
        {
            // When CostCheck returns true the refresh is sent at once; FastRefreshOrder is also
            // handed to CostCheck as its callback.
            if (RewardManager.Instance.CostCheck(RuleInfo<CostInfo>.Create(KnapsackItem.Create((int)BaseKnapsackType.Diamond, GetCostNum())), true, FastRefreshOrder))
                FastRefreshOrder();
        }

        private int GetCostNum()
        {
            int secondBySmallView = (int)(data.EndTime - GameManager.GetInstance().GetCurrentTime());
            // Remaining time as a fraction of the refresh period, times the full cost, rounded up.
            // Example: 900 s left of 3600 with cost 10 gives 0.25 × 10 = 2.5, so 3.
            int num = Mathf.CeilToInt((float)secondBySmallView / refreshTime * diamondRefreshCost);
            return num;
        }

        private void FastRefreshOrder()
        {
            master.GetOrderInfo(true);
        }

        private void OnRefreshOrder(List<ExchangeBuildingData.Order> orderList)
        {
            if(BuyGrid != null)
                NGUITools.DestroyChildren(BuyGrid.transform);
            itemDic.Clear();
            UIGrid grid = null;
            shelfCount = 0;
            for (int i = 0, count = orderList.Count; i < count; i++)
            {
                // Every third order starts a new shelf: 7 orders open shelves at i = 0, 3 and 6,
                // and the last shelf holds one item.
                if (i % 3 == 0)
                {
                    GameObject shelf = NGUITools.AddChild(BuyGrid.gameObject, shelfObj);
                    shelf.SetActive(true);
                    // Lets a drag that starts on a shelf scroll the view.
                    shelf.AddComponent<UIDragScrollView>();
                    grid = shelf.GetComponentInChildren<UIGrid>();
                    shelfCount++;
                }
                itemDic.Add(orderList[i], GoodsBuyItem.Create(grid.gameObject, orderList[i]));
                itemDic[orderList[i]].onClick = OnBuyClick;
            }
            // Pads the grid to at least three shelves with empty ones. Example: 2 orders give
            // shelfCount 1, so two empty shelves are added.
            for (int i = shelfCount; i < 3; i++)
            {
                GameObject shelf = NGUITools.AddChild(BuyGrid.gameObject, shelfObj);
                shelf.SetActive(true);
                shelf.AddComponent<UIDragScrollView>();
            }
            BuyGrid.Reposition();
        }

        private void OnChange(int resType)
        {
            // HOTween.Kill returns how many tweens it stopped; if it stopped the drop tween
            // midway, the grid would stay offset without this reset.
            if (HOTween.Kill(BuyGrid.transform) > 0)
                BuyGrid.transform.localPosition = buyGridPos;
            master.Title = GlobalFormat.ResourcesTypeName(resType);
            List<ExchangeBuildingData.Order> orderList = new List<ExchangeBuildingData.Order>();
            foreach (var order in data.orderList)
            {
                // Filters by the resource config type of each order's item; data.orderList itself
                // is not changed.
                if (ResourcesManager.Instance.GetResourcesConfigById(order.Item.GetItemType()).Type == resType)
                    orderList.Add(order);
            }
            OnRefreshOrderList(orderList);
        }

        private void OnBuyClick(ExchangeBuildingData.Order order)
        {
            if (WarehouseManager.Instance.CheckSpace(order.Item, true))
            {
                var cost = RuleInfo<CostInfo>.Create(KnapsackItem.Create((int)BaseKnapsackType.Coin, order.Price));
                // Same pattern as OnConfirm: CheckBuy runs now if CostCheck returns true, and is
                // also passed to it as a callback.
                var moneyCheck = RewardManager.Instance.CostCheck(cost, true, () => CheckBuy(order));
                if (moneyCheck)    
                    CheckBuy(order);
            }
        }

        private void CheckBuy(ExchangeBuildingData.Order order)
        {
            CostInfo cost = new CostInfo();
            cost.AddItem(KnapsackItem.Create((int)BaseKnapsackType.Coin, order.Price));
            BuyPanelController.Create(LanguageTool.GetText(LanguageExchangeKeys.exchange_buy_tip), cost, () =>
            {
                // The order is identified to master by GpId, ColumnId and AddTime.
                master.OnBuyOrder(order.GpId, order.ColumnId, order.AddTime);
            });
        }

        public override void Clear()
        {
            base.Clear();
            data.onRefreshOrder -= OnRefreshOrderList;
        }
    }
}
