/*
 * Shows one required item of a trade order through a KnapsackItemController built on the same
 * behavior. A second icon repeats the item's sprite and is visible only while the player holds at
 * least one of that item.
 */
using UnityEngine;
using Basic;

namespace Base
{
    /// <summary>
    /// 交易订单需求物品
    /// </summary>
    public class TradeOrderCostItem : LMonoBehaviour
    {
        UISprite inIcon;
        KnapsackItemController knapCtrl;

        public TradeOrderCostItem(LSharpBehavior behavior) : base(behavior)
        {
            inIcon = mBehavior.GetSprite("InIcon");
            knapCtrl = new KnapsackItemController(behavior);
            knapCtrl.SetDetailType(ItemDetailController.ItemDetailType.Warehouse);
        }

        public void Refresh(KnapsackItem item)
        {
            knapCtrl.RefreshCost2(item, true);
            inIcon.spriteName = knapCtrl.icon.spriteName;
            inIcon.gameObject.SetActive(KnapsackManager.Instance.GetItemNum(item.GetItemType()) > 0);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The inner controller is created by this object, so this object passes its destroy on
            // to it.
            knapCtrl.OnDestroy();
        }
    }
}
