/*
 * One buyable slot on an exchange shelf, shown as free, on sale or sold out with item icon, count
 * and price. An order can drive it directly, or a cell can, which it wraps in a new Order carrying
 * the seller's id. It redraws itself when the bound order or cell raises onChange, and recolours
 * the price when the coin count changes. OnDestroy drops those subscriptions. A click passes the
 * current order to onClick; a long press shows or hides item detail.
 */
namespace Base
{
    using UnityEngine;

    public class GoodsBuyItem : LMonoBehaviour
    {
        private const string GUI_PATH = "GoodsBuyItem";

        /// <summary>
        /// Set by the owning panel; it receives the order currently shown.
        /// </summary>
        public EventNotificationCenter.Callback<ExchangeBuildingData.Order> onClick;

        private UIButton btn;

        private ExchangeBuildingData.Cell exchangeCell;

        private ExchangeBuildingData.Order exchangeOrder;

        /// <summary>
        /// The state view now visible; Refresh hides it before switching, so at most one view is
        /// visible at a time.
        /// </summary>
        private GoodsItem.GoodsCell mCurrentCell;

        private GoodsFree goodsFree = new GoodsFree();
        private GoodsSold goodsSold = new GoodsSold();
        private GoodsSoldOut goodsSoldOut = new GoodsSoldOut();

		public GoodsBuyItem(LSharpBehavior behavior):  base(behavior)
        {
            btn = behavior.GetBtn("Info_Btn");
            goodsFree.gameObject = behavior.GetCtrl("Info_Free");
            goodsFree.freeLabel = behavior.GetLabel("Info_Free_Label");
            goodsFree.gameObject.SetActive(false);
            goodsSold.gameObject = behavior.GetCtrl("Info_Sold");
            goodsSold.priceLabel = behavior.GetLabel("Info_Sold_Price");
            goodsSold.priceRedLabel = behavior.GetLabel("Info_Sold_Price_Red");
            goodsSold.resSpr = behavior.GetSprite("Info_Sold_ResSpr");
            goodsSold.resLabel = behavior.GetLabel("Info_Sold_ResLabel");
            goodsSold.gameObject.SetActive(false);
            goodsSoldOut.gameObject = behavior.GetCtrl("Info_SoldOut");
            goodsSoldOut.resSpr = behavior.GetSprite("Info_SoldOut_ResSpr");
            goodsSoldOut.resLabel = behavior.GetLabel("Info_SoldOut_ResLabel");
            goodsSoldOut.soldOutLabel = behavior.GetLabel("Info_SoldOutLabel");
            goodsSoldOut.gameObject.SetActive(false);
            goodsFree.freeLabel.text = LanguageTool.GetText(LanguageExchangeKeys.exchange_free);
            goodsSoldOut.soldOutLabel.text = LanguageTool.GetText(LanguageExchangeKeys.exchange_sold_out);
            btn.gameObject.AddComponent<UIDragScrollView>();
            EventDelegate.Add(btn.onClick, OnClick);
            // A subscription to a shared manager event, removed only in OnDestroy.
            KnapsackManager.Instance.changeNumEvent += OnChange;
            LongPressListener.Get(behavior.GetCtrl("Info_Btn")).onLongPress += OnLongPress;
		}

        public static GoodsBuyItem Create(GameObject parent, ExchangeBuildingData.Order order)
        {
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(go, parent);
            GoodsBuyItem goods = LSharpHelper.GetLSharp<GoodsBuyItem>(go);
            goods.Refresh(order);
            return goods;
        }

        public static GoodsBuyItem Create(GameObject parent, ExchangeBuildingData.Cell cell, string gpId)
        {
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(go, parent);
            GoodsBuyItem goods = LSharpHelper.GetLSharp<GoodsBuyItem>(go);
            goods.Refresh(cell, gpId);
            return goods;
        }

        public void Refresh(ExchangeBuildingData.Cell cell, string gpId)
        {
            // A null cell marks an empty slot: the item is hidden and its previous bindings are
            // kept.
            if (cell == null)
            {
                this.gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            // When rebinding to a different cell, the handler on the old one is removed first.
            if (exchangeCell != null && exchangeCell != cell)
                exchangeCell.onChange -= OnCellChange;
            exchangeCell = cell;
            // A new Order is built each time, so Refresh(order) sees it as different and unhooks
            // the previous order.
            Refresh(new ExchangeBuildingData.Order(cell, gpId));
            // Subscribes only when onChange has no handlers at all, so refreshing the same cell
            // does not add the handler twice.
            if (cell.onChange == null)
            {
                cell.onChange += OnCellChange;
            }
        }

        public void Refresh(ExchangeBuildingData.Order order)
        {
            if (exchangeOrder != null && exchangeOrder != order)
                exchangeOrder.onChange -= OnOrderChange;
            exchangeOrder = order;
            if (mCurrentCell != null)
            {
                mCurrentCell.gameObject.SetActive(false);
            }
            if (order.State == ExchangeState.Free)
            {
                mCurrentCell = goodsFree;
            }
            else if (order.State == ExchangeState.OnSale)
            {
                mCurrentCell = goodsSold;
                goodsSold.resSpr.spriteName = GlobalFormat.KnapsackItemFormat(order.Item.GetItemType());
                goodsSold.resSpr.MakePixelPerfect();
                goodsSold.resLabel.text = string.Format("X{0}", order.Item.GetNum());
                // Both labels carry the same price; OnChange decides which one is visible.
                goodsSold.priceLabel.text = goodsSold.priceRedLabel.text = order.Price.ToString();
                // Sets the price colour now, without waiting for a coin change event.
                OnChange((int)BaseKnapsackType.Coin);
            }
            else if (order.State == ExchangeState.SoldOut)
            {
                mCurrentCell = goodsSoldOut;
                goodsSoldOut.resSpr.spriteName = GlobalFormat.KnapsackItemFormat(order.Item.GetItemType());
                goodsSoldOut.resSpr.MakePixelPerfect();
                goodsSoldOut.resLabel.text = string.Format("X{0}", order.Item.GetNum());
            }
            // Only on-sale orders can be clicked.
            btn.isEnabled = order.State == ExchangeState.OnSale;
            mCurrentCell.gameObject.SetActive(true);
            if (exchangeOrder.onChange == null)
            {
                exchangeOrder.onChange += OnOrderChange;
            }
        }

        private void OnClick()
        {
            if (onClick != null)
            {
                onClick(exchangeOrder);
            }
        }

        private void OnChange(int type)
        {

            if (type == (int)BaseKnapsackType.Coin && exchangeOrder != null)
            {
                // Example: 500 coins against a price of 600 hides the normal label and shows the
                // red one.
                bool enough = KnapsackManager.Instance.GetItemNum((int)BaseKnapsackType.Coin) >= exchangeOrder.Price;
                goodsSold.priceLabel.enabled = enough;
                goodsSold.priceRedLabel.enabled = !enough;
            }
        }

        private void OnCellChange()
        {
            // Rebuilds from the same cell with the seller id stored on the current order, since a
            // new Order is made from both.
            if(exchangeCell != null)
                Refresh(exchangeCell, exchangeOrder.GpId);
        }

        private void OnOrderChange(bool tween)
        {
            if (exchangeOrder != null)
            {
                Refresh(exchangeOrder);
                // When the order change asks for it, the order's item is animated out from this
                // item's transform.
                if (tween) 
                    TweenPanelController.Instance.Init(RuleInfo<RewardInfo>.Create(exchangeOrder.Item), transform);
            }
        }

        private void OnLongPress(bool longPressed)
        {
            if (longPressed)
            {
                // Free slots have no item to describe.
                if (exchangeOrder != null && exchangeOrder.State != ExchangeState.Free)
                {
                    // goodsSold's sprite is the anchor even when the sold-out view is showing.
                    ItemDetailController.ShowResDetail(goodsSold.resSpr.gameObject, exchangeOrder.Item.GetItemType(), ItemDetailController.ItemDetailType.Order);
                }
            }
            else
            {
                ItemDetailController.Hide();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            KnapsackManager.Instance.changeNumEvent -= OnChange;
            if (exchangeOrder != null)
                exchangeOrder.onChange -= OnOrderChange;
            if (exchangeCell != null)
                exchangeCell.onChange -= OnCellChange;
        }

        /// <summary>
        /// Each state view is a GameObject that Refresh switches on and off, along with the widgets
        /// it fills.
        /// </summary>
        public class GoodsFree : GoodsItem.GoodsCell
        {
            public UILabel freeLabel;
        }

        public class GoodsSold : GoodsItem.GoodsCell
        {
            public UILabel priceLabel;
            public UILabel priceRedLabel;
            public UISprite resSpr;
            public UILabel resLabel;
        }

        public class GoodsSoldOut : GoodsItem.GoodsCell
        {
            public UISprite resSpr;
            public UILabel resLabel;
            public UILabel soldOutLabel;
        }
    }
}
