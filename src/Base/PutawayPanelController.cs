/*
 * Panel for putting one owned resource up for sale. Four type buttons are cloned from a template.
 * Turning one on lists the owned, sellable resources of that type, sorted by quantity, and clears
 * the selection. Clicking a resource selects it and proposes a count and a price. The repeat
 * buttons then move the count and price inside limits from the building config passed to Create,
 * the stock owned and the resource's trade range. The put button hands (resId, count, price) to
 * onPutBtnClick and ends the panel. A resId of 0 means nothing is selected, and every handler
 * checks for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class PutawayPanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "PutawayPanel";

        public EventNotificationCenter.Callback<int, int, int> onPutBtnClick;

        private BuildingConfig buildConfig;
        private ResourcesConfig resConfig;
        private int resId;
        private int count;
        private int price;

        private UIScrollView resScrollView;
        private UIGrid resGrid;

        private UILabel titleLabel;
        private UISprite resSpr;
        private UILabel numLabel;
        private UILabel priceLabel;
        private UIRepeatButton numReduceBtn;
        private UIRepeatButton numAddBtn;
        private UIRepeatButton priceReduceBtn;
        private UIRepeatButton priceAddBtn;

        public PutawayPanelController(LSharpBehavior behavior) : base(behavior)
        {
            resSpr = behavior.GetSprite("Info_Res_Spr");

            UIGrid grid = behavior.GetGrid("ResBtnGrid");
            GameObject ctrl = behavior.GetCtrl("ResBtnItem");
            // Type buttons for resource types 1 to 4. Each one calls OnChange when it is toggled
            // on.
            for (int i = 0; i < 4; i++)
            {
                GameObject go = NGUITools.AddChild(grid.gameObject, ctrl);
                go.SetActive(true);
                ResBtnItem item = go.GetLSharp<ResBtnItem>();
                item.Refresh(i + 1);
                item.onChange = OnChange;
            }
            grid.Reposition();

            resScrollView = behavior.GetScrollView("Info_ScrollView");
            resGrid = behavior.GetGrid("Info_Grid");

            numLabel = behavior.GetLabel("Info_Res_Num_Label");
            numReduceBtn = behavior.GetCtrl("Info_Res_Num_ReduceBtn").GetComponent<UIRepeatButton>();
            numAddBtn = behavior.GetCtrl("Info_Res_Num_AddBtn").GetComponent<UIRepeatButton>();
            EventDelegate.Add(numReduceBtn.onClick, OnNumReduceBtnClick);
            EventDelegate.Add(numAddBtn.onClick, OnNumAddBtnClick);

            priceLabel = behavior.GetLabel("Info_Res_Price_Label");
            priceReduceBtn = behavior.GetCtrl("Info_Res_Price_ReduceBtn").GetComponent<UIRepeatButton>();
            priceAddBtn = behavior.GetCtrl("Info_Res_Price_AddBtn").GetComponent<UIRepeatButton>();
            numReduceBtn.longPressDuration = numAddBtn.longPressDuration = priceAddBtn.longPressDuration = priceReduceBtn.longPressDuration = 0.5f;
            EventDelegate.Add(priceReduceBtn.onClick, OnPriceReduceBtnClick);
            EventDelegate.Add(priceAddBtn.onClick, OnPriceAddBtnClick);

            titleLabel = behavior.GetLabel("BG_L_TitleLabel");
            UIHelper.SetDarkGreenLabel(titleLabel);

            UILabel putLabel = behavior.GetLabel("Info_PutLabel");
            putLabel.text = LanguageTool.GetText(LanguageExchangeKeys.exchange_putaway);
            UIHelper.SetYellowBtnLabel(putLabel);
            EventDelegate.Add(behavior.GetBtn("Info_PutBtn").onClick, OnPutBtnClick);
        }

        public static PutawayPanelController Create(Building build)
        {
            PutawayPanelController ctrl = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH).GetLSharp<PutawayPanelController>();
            // buildConfig is set only here, after the panel exists. Until then RefreshLabel leaves
            // the buttons' enabled states alone.
            ctrl.Init(build);
            return ctrl;
        }

        void Init(Building build)
        {
            buildConfig = build.config;
        }

        void OnChange(int resType)
        {
            titleLabel.text = GlobalFormat.ResourcesTypeName(resType);

            // Clears the previous type's items before listing the new type.
            NGUITools.DestroyChildren(resGrid.transform);
            List<ResourcesConfig> list = ResourcesManager.Instance.GetResourcesByType(resType);
            List<KnapsackItem> itemList = new List<KnapsackItem>();
            for (int i = 0; i < list.Count; i++)
            {
                if (KnapsackManager.Instance.GetItemNum(list[i].Id) > 0 && list[i].IsCanSale)
                {
                    itemList.Add(KnapsackManager.Instance.GetItem(list[i].Id));
                }
            }
            // Sorted by quantity, highest first, so 12 comes before 5.
            itemList.Sort((KnapsackItem x, KnapsackItem y) =>
            {
                return y.GetNum() - x.GetNum();
            });

            for (int i = 0; i < itemList.Count; i++)
            {
                ExchangeResItem.Create(resGrid.gameObject, itemList[i]).onClick = OnResItemClick;
            }
            resGrid.Reposition();

            resScrollView.ResetPosition();
            // Switching type drops any selection and sets count and price to 0.
            ResetRightInfo();
        }

        void ResetRightInfo()
        {
            resId = count = price = 0;
            resSpr.spriteName = string.Empty;
            resConfig = null;
            RefreshLabel();
        }

        void RefreshLabel()
        {
            numLabel.text = count + string.Empty;
            priceLabel.text = price + string.Empty;

            // Button states are set only when both configs are known. The price limits scale with
            // count: with a minimum of 2, a maximum of 5 and a count of 3, the price stays between
            // 6 and 15.
            if (buildConfig != null && resConfig != null)
            {
                numReduceBtn.isEnabled = (count > 1);
                int countLimit = Mathf.Min(KnapsackManager.Instance.GetItemNum(resId), buildConfig.GetSellLimitByType(resConfig.Type));
                numAddBtn.isEnabled = (count < countLimit);

                priceReduceBtn.isEnabled = (price > resConfig.TransactionMin * count);
                priceAddBtn.isEnabled = (price < resConfig.TransactionMax * count);
            }
        }

        void OnResItemClick(int res)
        {
            resId = res;
            resConfig = ResourcesManager.Instance.GetResourcesConfigById(resId);
            resSpr.spriteName = GlobalFormat.KnapsackItemFormat(resId);
            // Proposes half of the stock, rounded up: 7 owned gives 4 and 1 owned gives 1. The
            // result is then capped by the building's sale limit for this type.
            count = (int)((KnapsackManager.Instance.GetItemNum(resId) + 1) * 0.5f);
            count = Mathf.Min(count, buildConfig.GetSellLimitByType(resConfig.Type));
            // Starts at the middle unit price, rounded down, times the count. A minimum of 2 and a
            // maximum of 5 give 3 each, so a count of 4 costs 12.
            price = Mathf.FloorToInt((resConfig.TransactionMin + resConfig.TransactionMax) * 0.5f) * count;
            RefreshLabel();
        }

        void OnNumReduceBtnClick()
        {
            OnNumBtnClick(-1);
        }

        void OnNumAddBtnClick()
        {
            OnNumBtnClick(1);
        }

        void OnNumBtnClick(int num)
        {
            if (resId != 0)
            {
                int countLimit = Mathf.Min(KnapsackManager.Instance.GetItemNum(resId), buildConfig.GetSellLimitByType(resConfig.Type));
                // Keeps the count between 1 and the lower of the stock and the sale limit. Nothing
                // changes if the count is already at that edge.
                num = Mathf.Clamp(count + num, 1, countLimit);
                if (num != count)
                {
                    // Keeps the unit price when the count changes. A price of 12 for 4 becomes
                    // floor(12 / 4 × 5) = 15 for 5.
                    price = Mathf.FloorToInt(price / (float)count * num);
                    count = num;
                    RefreshLabel();
                }
            }
        }

        void OnPriceReduceBtnClick()
        {
            OnPriceBtnClick(-1);
        }

        void OnPriceAddBtnClick()
        {
            OnPriceBtnClick(1);
        }

        void OnPriceBtnClick(int num)
        {
            if (resId != 0)
            {
                // price is bumped by one first and then clamped to the range scaled by count. With
                // a count of 3 and a range of 2 to 5, a price of 15 stays at 15.
                price = Mathf.Clamp(price += num, resConfig.TransactionMin * count, resConfig.TransactionMax * count);
                RefreshLabel();
            }
        }

        void OnPutBtnClick()
        {
            // Without a selection, or without a listener, the click does nothing and the panel
            // stays open.
            if (resId != 0)
            {
                if (onPutBtnClick != null)
                {
                    onPutBtnClick(resId, count, price);
                    mBehavior.GetComponent<UIComponent>().End();
                }
            }
        }
    }
}
