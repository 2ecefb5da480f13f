/*
 * Fills one currency pack tile in the shop from a ShopConfig and buys the pack when the tile is
 * clicked. Set shows the title, the icon and the main and bonus amounts, as item 101 when GoodType
 * is 1 and as item 102 otherwise. A click asks ShopManager whether payment can start, then sends
 * the buy command. Success opens the purchase result panel with the returned rewards.
 */
using UnityEngine;
using Basic;

namespace Base
{
    public class MoneyItemController : LMonoBehaviour
    {
        private UISprite icon;
        private UILabel titleLabel;
        private KnapsackItemController rewardItem;
        private KnapsackItemController freeItem;
        private UITable freeTable;

        private ShopConfig config;

        public MoneyItemController(LSharpBehavior behavior) : base(behavior)
        {
            icon = mBehavior.GetSprite("Item_Icon");
            titleLabel = mBehavior.GetLabel("Title");
            rewardItem = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("RewardItem"));
            freeTable = mBehavior.GetTabel("Free");
            freeItem = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("Free_Item"));
            mBehavior.GetLabel("Free_Label").text = LanguageTool.GetText(LanguageShopKeys.shop_free);

            EventDelegate.Add(gameObject.GetComponent<UIButton>().onClick, OnClick);
        }

        public void Set(ShopConfig info)
        {
            config = info;

            titleLabel.text = info.Title;
            icon.spriteName = config.Icon;
            icon.MakePixelPerfect();

            // The main amount and the free amount both use this item type.
            int gold = (config.GoodType == 1 ? 101 : 102);

            rewardItem.Refresh(KnapsackItem.Create(gold, config.Money), false);
            rewardItem.GetComponent<UITable>().Reposition();

            KnapsackItem item = KnapsackItem.Create(gold, config.MoneyGift);
            freeItem.Refresh(item, false);
            freeTable.Reposition();

            // A bonus of 0 hides the free row.
            if (item.GetNum() == 0)
            {
                freeTable.gameObject.SetActive(false);
            }
        }

        private void OnClick()
        {
            if (ShopManager.Instance.CanPayNow())
            {
                ShopManager.Instance.BuyGoodCommand(config.ID, OnSuccess);
            }
        }

        private void OnSuccess(ShopConfig shopConfig, RewardInfo rewardInfo)
        {
            ShopBuySuccessPanelController.Create(rewardInfo);
        }
    }
}
