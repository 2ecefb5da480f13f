/*
 * Shows an item cost as owned/needed text and marks whether the player has enough of it. When the
 * owned count meets the need, the Enough object and the normal text style are shown; otherwise the
 * count is shown with a red outline.
 */
using UnityEngine;
using Basic;

namespace Base
{
    public class LandUnlockItemController : KnapsackItemController
    {
        private GameObject enoughObj;
        public LandUnlockItemController(LSharpBehavior behavior) : base(behavior)
        {
            enoughObj = mBehavior.GetCtrl("Enough");
            format = "{0}/{1}";
        }
        public void Refresh(KnapsackItem item)
        {
            RefreshCost2(item, false);
            int needNum = item.GetNum();
            int curNum = KnapsackManager.Instance.GetItemNum(item.GetItemType());
            // Equal counts are enough: needing 5 with 5 owned shows Enough.
            if (curNum < needNum)
            {
                enoughObj.SetActive(false);
                UIHelper.FullStatus(numTxt, ColorType.RedOutline);
            }
            else
            {
                enoughObj.SetActive(true);
                UIHelper.EnoughStatus(numTxt);
            }
        }
    }
}
