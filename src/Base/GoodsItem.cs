/*
 * One slot on the player's own exchange shelf: locked with a diamond unlock price, free, on sale
 * with icon, count and price, or, for any other state, a view that shows the cell price. Refresh
 * picks the view from the cell state and subscribes to the cell's onChange and onTakeCoin. A click
 * raises one of four callbacks with the cell's ColumnId, chosen by the visible view. Taking coins
 * redraws the slot and passes the coins to RewardManager. OnDestroy removes the cell
 * subscriptions.
 */
namespace Base
{
    using UnityEngine;

    public class GoodsItem : LMonoBehaviour
    {
        private const string GUI_PATH = "GoodsItem";

        /// <summary>
        /// Set by the owning panel; each one receives the ColumnId of the bound cell.
        /// </summary>
        public EventNotificationCenter.Callback<int> onUnlock;
        public EventNotificationCenter.Callback<int> onPut;
        public EventNotificationCenter.Callback<int> onCanelSold;
        public EventNotificationCenter.Callback<int> onGetCoin;

        /// <summary>
        /// OnClick compares this against the four views to choose an action, so the action always
        /// matches what is on screen.
        /// </summary>
        private GoodsCell mCurrentCell;
        private ExchangeBuildingData.Cell exCell;

        private GoodsSold goodsSold = new GoodsSold();
        private GoodsFree goodsFree = new GoodsFree();
        private GoodsCollect goodsCollect = new GoodsCollect();
        private GoodsUnlock goodsUnlock = new GoodsUnlock();

		public GoodsItem(LSharpBehavior behavior) : base(behavior)
		{
            goodsSold.gameObject = behavior.GetCtrl("Info_Sold");
            goodsSold.priceLabel = behavior.GetLabel("Info_Sold_Price");
            goodsSold.numLabel = behavior.GetLabel("Info_Sold_Num");
            goodsSold.resSpr = behavior.GetSprite("Info_Sold_Res");
            goodsSold.gameObject.SetActive(false);
            goodsFree.gameObject = behavior.GetCtrl("Info_Free");
            goodsFree.freeLabel = behavior.GetLabel("Info_Free_Label");
            goodsFree.gameObject.SetActive(false);
            goodsCollect.gameObject = behavior.GetCtrl("Info_Collect");
            goodsCollect.priceLabel = behavior.GetLabel("Info_Collect_Label");
            goodsCollect.gameObject.SetActive(false);
            goodsUnlock.gameObject = behavior.GetCtrl("Info_Unlock");
            goodsUnlock.priceLabel = behavior.GetLabel("Info_Unlock_Label");
            goodsUnlock.gameObject.SetActive(false);
            goodsFree.freeLabel.text = LanguageTool.GetText(LanguageExchangeKeys.exchange_free);
            EventDelegate.Add(behavior.GetBtn("Info_Btn").onClick, OnClick);
            LongPressListener.Get(behavior.GetCtrl("Info_Btn")).onLongPress += OnLongPress;
		}

        public static GoodsItem Create(GameObject parent, ExchangeBuildingData.Cell cell)
        {
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(go, parent);
            GoodsItem goods = LSharpHelper.GetLSharp<GoodsItem>(go);
            goods.Refresh(cell);
            return goods;
        }

        public void Refresh(ExchangeBuildingData.Cell cell)
        {
            if (cell != null)
            {
                // Rebinding to a different cell unhooks both handlers from the old one.
                if (exCell != null && exCell != cell)
                {
                    exCell.onChange -= OnChange;
                    exCell.onTakeCoin -= OnTakeCoin;
                }
                exCell = cell;
                gameObject.SetActive(true);
                if (mCurrentCell != null)
                {
                    mCurrentCell.gameObject.SetActive(false);
                }
                if (cell.State == ExchangeState.Lock)
                {
                    mCurrentCell = goodsUnlock;
                    goodsUnlock.priceLabel.text = cell.Diamond.ToString();
                }
                else if (cell.State == ExchangeState.Free)
                {
                    mCurrentCell = goodsFree;
                }
                else if (cell.State == ExchangeState.OnSale)
                {
                    mCurrentCell = goodsSold;
                    goodsSold.resSpr.spriteName = GlobalFormat.KnapsackItemFormat(cell.Item.GetItemType());
                    goodsSold.resSpr.MakePixelPerfect();
                    goodsSold.priceLabel.text = cell.Price + "";
                    goodsSold.numLabel.text = string.Format("X{0}", cell.Item.GetNum());
                }
                else
                {
                    // Any state other than Lock, Free and OnSale lands here and shows the cell
                    // price.
                    mCurrentCell = goodsCollect;
                    goodsCollect.priceLabel.text = cell.Price + "";
                }
                mCurrentCell.gameObject.SetActive(true);
                // Subscribes only when each event is empty, so repeated refreshes of one cell do
                // not stack handlers.
                if (cell.onChange == null)
                {
                    cell.onChange += OnChange;
                }
                if (cell.onTakeCoin == null)
                {
                    cell.onTakeCoin += OnTakeCoin;
                }
            }
            else
            {
                // A null cell hides the slot and keeps the previous bindings.
                gameObject.SetActive(false);
            }
        }

        private void OnClick()
        {
            if (mCurrentCell == goodsUnlock)
            {
                OnUnlock();
            }
            else if (mCurrentCell == goodsFree)
            {
                OnPutaway();
            }
            else if (mCurrentCell == goodsSold)
            {
                OnCanelSold();
            }
            else
            {
                OnGetCoin();
            }
        }

        private void OnChange()
        {
            // Re-reads the stored cell, whose state has changed.
            Refresh(exCell);
        }

        private void OnTakeCoin(KnapsackItem item)
        {
            // The slot is redrawn first; then RewardManager processes the coins, with this
            // transform as the origin.
            OnChange();
            RewardManager.Instance.ProcessCurrency(RuleInfo<RewardInfo>.Create(item), null, transform);
        }

        private void OnUnlock()
        {
            if (onUnlock != null)
            {
                onUnlock(exCell.ColumnId);
            }
        }
        private void OnPutaway()
        {
            if (onPut != null)
            {
                onPut(exCell.ColumnId);
            }
        }

        private void OnCanelSold()
        {
            if (onCanelSold != null)
            {
                onCanelSold(exCell.ColumnId);
            }
        }

        private void OnGetCoin()
        {
            if (onGetCoin != null)
            {
                onGetCoin(exCell.ColumnId);
            }
        }

        private void OnLongPress(bool longPressed)
        {
            if (longPressed)
            {
                // Only on-sale cells have an item to describe.
                if (exCell != null && exCell.State == ExchangeState.OnSale)
                {
                    ItemDetailController.ShowResDetail(goodsSold.resSpr.gameObject, exCell.Item.GetItemType(), ItemDetailController.ItemDetailType.Order);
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
            if (exCell != null)
            {
                exCell.onChange -= OnChange;
                exCell.onTakeCoin -= OnTakeCoin;
            }
        }

        /// <summary>
        /// Shared base for the state views of this class and GoodsBuyItem: each view is one
        /// GameObject that is switched on and off.
        /// </summary>
        public abstract class GoodsCell
        {
            public GameObject gameObject;
        }

        public class GoodsSold : GoodsCell
        {
            public UILabel priceLabel;
            public UILabel numLabel;
            public UISprite resSpr;
        }

        public class GoodsFree : GoodsCell
        {
            public UILabel freeLabel;
        }

        public class GoodsCollect : GoodsCell
        {
            public UILabel priceLabel;
        }

        public class GoodsUnlock : GoodsCell
        {
            public UILabel priceLabel;
        }
    }
}
