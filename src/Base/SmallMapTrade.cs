/*
 * Minimap marker for a trade island and its resource slots. Init on SmallMapTradeController sets
 * the name, fetches the island config and resizes the grid. The grid then calls
 * OnInitializeResItem for each slot, which passes the config and slot index to a
 * SmallMapTradeResController. Each slot shows its icon and a cooldown fill: full while the
 * island's favor level is below the unlock level, otherwise the remaining cooldown. Pressing a
 * slot shows item details; releasing it or dragging over it hides them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Base
{
    public class SmallMapTradeController : LMonoBehaviour
    {
        private UILabel nameLabel;
        private UIGridEx resGrid;

        private TradeIslandConfig config;

        public SmallMapTradeController(LSharpBehavior behavior) : base(behavior)
        {
            nameLabel = mBehavior.GetLabel("NameLabel");
            resGrid = mBehavior.GetChildComponent<UIGridEx>("ResList");
            // OnInitializeResItem reads config, which Init assigns before calling Resize.
            resGrid.onInitializeItem = OnInitializeResItem;
            
        }

        private void OnInitializeResItem(GameObject obj, int index)
        {
            obj.GetLSharp<SmallMapTradeResController>().Init(config, index);
        }

        public void Init(int id)
        {
            this.nameLabel.text = GlobalFormat.TradeIslandName(id);
            config = TradeIslandManager.Instance.GetConfig(id);
            resGrid.Resize(config.ResList.Count, false, false);
        }
    }

    public class SmallMapTradeResController: LMonoBehaviour
    {
        private UISprite icon;
        private UISprite cd;
        private int resId;

        public SmallMapTradeResController(LSharpBehavior behavior) : base(behavior)
        {
            icon = mBehavior.GetSprite("Icon");
            cd = mBehavior.GetSprite("CD");

            UIEventListener.Get(gameObject).onPress += OnIconPress;
            // A drag-over is treated as a release, so the details panel closes.
            UIEventListener.Get(gameObject).onDragOver += (GameObject go) => { OnIconPress(go, false); };
        }

        public void Init(TradeIslandConfig config, int index)
        {
            resId = config.ResList[index].ID;
            icon.spriteName = GlobalFormat.KnapsackItemFormat(resId);
            TradeIslandInfo info = TradeIslandManager.Instance.GetInfo(config.ID);
            // The island's total favor experience is converted into a level to compare with the
            // slot's unlock level.
            var lvConfig = FavorLevelManager.Instance.GetLeveConfig(info.FavorExp);
            if (lvConfig.Level < config.ResList[index].UnlockFavor)
            {
                cd.fillAmount = 1;
            }
            else 
            {
                float timeCount = config.ResList[index].CdTime;
                // Remaining time is the cooldown minus the time since the last update. Example:
                // CdTime 600 and 150 s elapsed give 450, so the fill starts at 0.75.
                float releaseTime = timeCount - (GameManager.GetInstance().GetCurrentTime() - info.GetResInfo(index).LastUpdateTime);
                if (releaseTime <= 0)
                {
                    cd.fillAmount = 0;
                }
                else
                {
                    // Only a cooldown still running needs the updating coroutine; a locked or
                    // finished slot is set once.
                    StartCoroutine(_CD(timeCount, releaseTime));
                }
            }
            
        }

        private IEnumerator _CD(float timeCount, float releaseTime)
        {
            while (releaseTime >= 0)
            {
                cd.fillAmount = releaseTime / timeCount;
                // The fill updates once per minute. Example: 450 goes 450, 390 and so on down to
                // 30; at -30 the loop ends and the fill is set to 0.
                yield return new WaitForSeconds(60f);
                releaseTime -= 60f;
            }
            cd.fillAmount = 0;
        }

        private void OnIconPress(GameObject obj, bool status)
        {
            // These IDs never open a detail view.
            if (resId == (int)BaseKnapsackType.None ||
                resId == (int)BaseKnapsackType.Coin ||
                resId == (int)BaseKnapsackType.Diamond ||
                resId == (int)BaseKnapsackType.Exp)
            {
                return;
            }
            // IDs without a resource config are ignored too.
            if (ResourcesManager.Instance.GetResourcesConfigById(resId) == null)
            {
                return;
            }
            if (status)
            {
                ItemDetailController.ShowResDetail(gameObject, resId, ItemDetailController.ItemDetailType.Warehouse);
            }
            else
            {
                ItemDetailController.Hide();
            }
        }

    }
}
