/*
 * Maps each reward item to the on-screen counter it should fly to during reward animations. The
 * instance registers itself as Instance when built and clears it on destroy. The constructor finds
 * the HUD anchors and adds two store counters to the grid. TweenPanelController asks for
 * destinations through GetTweenTrans and calls RecordCount before any icon lands.
 */
using Base;
using UnityEngine;

namespace Base
{
    public class RewardTweenTransController : LMonoBehaviour
    {
        private Transform coinTrans;
        private Transform expTrans;
        private Transform diamondTrans;
        private Transform challengeTrans;
        private StoreItem windmillItem;
        private StoreItem goodsItem;

        public static RewardTweenTransController Instance { get; private set; }

        public RewardTweenTransController(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            expTrans = mBehavior.GetCtrl("TL_Exp").transform;
            coinTrans = mBehavior.GetCtrl("TR_Coin").transform;
            diamondTrans = mBehavior.GetCtrl("TR_Diamond").transform;
            // The challenge anchor is optional; without it challengeTrans stays null, and
            // GetTweenTrans returns null for the item type mapped to it.
            GameObject go = mBehavior.GetCtrl("TR_Challenge");
            if (go != null) {
                challengeTrans = go.transform;
            }
            UIGrid grid = mBehavior.GetGrid("StoreGrid");
            // Two store counters are built with ids 8000 and 8001; the default branch of
            // GetTweenTrans picks between them by warehouse.
            windmillItem = StoreItem.Create(grid.gameObject, 8000);
            goodsItem = StoreItem.Create(grid.gameObject, 8001);
            grid.Reposition();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            RewardTweenTransController.Instance = null;
        }

        public Transform GetTweenTrans(KnapsackItem item)
        {
            Transform bTrans = null;
            switch (item.GetItemType()) {
                case 101:
                    bTrans = coinTrans;
                    break;
                case 100003:
                    bTrans = expTrans;
                    break;
                case 102:
                    bTrans = diamondTrans;
                    break;
                case 100011:
                    bTrans = expTrans;
                    break;
                case 100005:
                    bTrans = challengeTrans;
                    break;
                case 100009:
                    // Task destinations are read from the task panel only while it exists;
                    // otherwise the result stays null and callers must use a fallback position.
                    if (TaskPanelController.Instance != null) {
                        bTrans = TaskPanelController.Instance.AchTrans;
                    }
                    break;
                case 100008:
                    if (TaskPanelController.Instance != null) {
                        bTrans = TaskPanelController.Instance.DailyTrans;
                    }
                    break;
                default:
                    ResourcesConfig cfg = ResourcesManager.Instance.GetResourcesConfigById(item.GetItemType());
                    // A resource with no config is treated as warehouse 8000. IsWine then chooses
                    // the windmill counter or the goods counter, which is shown so the flying icon
                    // has a visible destination.
                    int stroeType = cfg != null ? cfg.WarehouseId : 8000;
                    StoreItem sItem = WarehouseBuilding.IsWine(stroeType) ? windmillItem : goodsItem;
                    sItem.Show();
                    bTrans = sItem.transform;
                    break;
            }
            return bTrans;
        }

        /// <summary>
        /// 记录现有数量
        /// </summary>
        public void RecordCount()
        {
            this.windmillItem.RecordCurrentCount();
            this.goodsItem.RecordCurrentCount();
        }
    }
}
