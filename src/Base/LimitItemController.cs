/*
 * Fills one limited-offer shop tile from a MallConfig and opens the gift purchase panel when the
 * tile is clicked. Init resets the tile and shows the new or hot marker by State. For a discounted
 * entry it also shows the discount and the original price, and it computes the price shown. Set
 * adds the purchase-count row and turns the tile's collider on or off through
 * MallManager.BuyAllow. A sale or discount adds a second row with the sale days. OnClick passes
 * Set to GiftPanelController as the close callback, so a completed purchase refreshes the count
 * row and the collider.
 */
using System;
using UnityEngine;

namespace Base
{
    public class LimitItemController : LMonoBehaviour
    {
        private UIButton btn;
        private UISprite newSpr, hotSpr;
        private UITable discountTable;
        private UILabel discountLable;
        private UILabel title;
        private UITable costTable;
        private UILabel priceLabel;
        private UILabel priceNowLable;
        private UIGrid infoGrid;
        private GameObject infoItem;
        /// <summary>
        /// Set and OnClick both read mallConfig, which is assigned in Init, so Init must run before
        /// the tile is clicked.
        /// </summary>
        private MallConfig mallConfig;
        private int price;

        public LimitItemController(LSharpBehavior behavior)
            : base(behavior)
        {
            title = behavior.GetLabel("Title");
            newSpr = behavior.GetSprite("NewSpr");
            hotSpr = behavior.GetSprite("HotSpr");
            discountTable = behavior.GetTabel("DicountTable");
            discountLable = behavior.GetLabel("DiscountLabel1");
            behavior.GetLabel("DiscountLabel2").text = LanguageTool.GetText(LanguageShopKeys.shop_discount);
            costTable = behavior.GetTabel("CostTable");
            priceLabel = behavior.GetLabel("CostPrice");
            priceNowLable = behavior.GetLabel("CostPrice_Now");
            infoGrid = behavior.GetGrid("InfoGrid");
            infoItem = behavior.GetCtrl("InfoItem");
            // The info row template stays hidden, and every shown row is a clone made by AddInfo.
            infoItem.gameObject.SetActive(false);

            btn = behavior.GetComponent<UIButton>();
            EventDelegate.Add(btn.onClick, OnClick);
        }

        public void Init(MallConfig config)
        {
            mallConfig = config;

            title.text = GlobalFormat.MallName(config.ID);

            // Every optional element is reset first, so reusing the tile for another entry leaves
            // nothing from the previous one.
            discountTable.gameObject.SetActive(false);
            newSpr.enabled = hotSpr.enabled = false;
            priceLabel.enabled = false;

            NGUITools.DestroyChildren(infoGrid.transform);
            UIHelper.ResetTransform(costTable.gameObject, infoGrid.gameObject, true);

            // State 1 shows the new marker and 2 shows the hot marker; any other value leaves both
            // hidden.
            if (config.State > 0)
            {
                newSpr.enabled = config.State == 1;
                hotSpr.enabled = config.State == 2;
            }

            if (config.IsDiscount)
            {
                discountTable.gameObject.SetActive(true);
                // The discount is shown as Discount × 10, so 0.8 shows 8.
                discountLable.text = (config.Discount * 10) + string.Empty;
                discountTable.Reposition();

                priceLabel.enabled = true;
                priceLabel.text = GlobalFormat.DecorateFront(config.Diamond + string.Empty);
                // The cast truncates: Diamond 99 at Discount 0.85 gives 84.15, shown as 84.
                price = (int)(config.Diamond * config.Discount);
            }
            else
            {
                price = config.Diamond;
            }
            priceNowLable.text = price + string.Empty;

            costTable.Reposition();

            Set();

            // The sale-days row is added after Set and is not tracked in lastInfoObj, so later Set
            // calls leave it in place.
            if (config.IsSale || config.IsDiscount)
            {
                AddInfo(LanguageTool.GetText(LanguageShopKeys.shop_limit_time), config.SaleDay);
            }
        }

        private void Set()
        {
            // Limit 1 and Limit 2 both show the purchased count against BuyLimit, each with its
            // own text; any other Limit value adds no count row.
            if (mallConfig.Limit == 1)
            {
                AddInfo(LanguageTool.GetText(LanguageShopKeys.shop_limit_forever), MallManager.Instance.GetTimesByID(mallConfig.ID), mallConfig.BuyLimit);
            }
            else if (mallConfig.Limit == 2)
            {
                AddInfo(LanguageTool.GetText(LanguageShopKeys.shop_limit_everyday), MallManager.Instance.GetTimesByID(mallConfig.ID), mallConfig.BuyLimit);
            }

            // The collider is off once purchases reach a BuyLimit other than 0, which blocks further
            // clicks.
            GetComponent<BoxCollider>().enabled = MallManager.Instance.BuyAllow(mallConfig);

            infoGrid.Reposition();
        }

        private GameObject lastInfoObj;
        private void AddInfo(string str, int current, int limit)
        {
            // Only one count row exists at a time, because each call replaces the previous one, so
            // repeated Set calls after purchases do not stack rows. DestroyImmediate removes the
            // old row before Set calls infoGrid.Reposition.
            if (lastInfoObj != null) UnityEngine.Object.DestroyImmediate(lastInfoObj);
            lastInfoObj = NGUITools.AddChild(infoGrid.gameObject, infoItem);
            lastInfoObj.SetActive(true);

            lastInfoObj.transform.FindChild("Info_Desc").GetComponent<UILabel>().text = str;
            // The count is shown as bought/limit, such as 2/5, and the day label is hidden for
            // this kind of row.
            lastInfoObj.transform.FindChild("Info_Num").GetComponent<UILabel>().text = string.Format("{0}/{1}", current, limit);
            lastInfoObj.transform.FindChild("Info_Day").GetComponent<UILabel>().enabled = false;
            lastInfoObj.GetComponent<UITable>().Reposition();
        }

        private void AddInfo(string str, int day)
        {
            GameObject obj = NGUITools.AddChild(infoGrid.gameObject, infoItem);
            obj.SetActive(true);

            obj.transform.FindChild("Info_Desc").GetComponent<UILabel>().text = str;
            // This row shows the day count, and Info_Day holds the localized day unit.
            obj.transform.FindChild("Info_Num").GetComponent<UILabel>().text = day + string.Empty;
            UILabel dayLabel = obj.transform.FindChild("Info_Day").GetComponent<UILabel>();
            dayLabel.text = LanguageTool.GetText(LanguageTimeKeys.time_day);
            obj.GetComponent<UITable>().Reposition();
        }


        private void OnClick()
        {
            // This is the same check that toggles the collider in Set; the panel is created only
            // when it passes.
            if (MallManager.Instance.BuyAllow(mallConfig))
            {
                GiftPanelController.Create(mallConfig, Set);
            }
        }
    }
}
