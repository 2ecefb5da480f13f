/*
 * Applies rewards and costs to the player's inventory and shows cost pop-ups one at a time. The
 * constructor publishes the manager as Instance and starts the TipImpl coroutine that drains the
 * tip queue. It also registers Clear on "Manager_Clear", which drops Instance and any pending
 * tips. ProcessCurrency adds reward items through KnapsackManager and BuildingManager and
 * subtracts cost items. CostCheck and GetLackCost only read the current item counts.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Base
{
    public class RewardManager : LMonoBehaviour
    {
        public static RewardManager Instance;

        private Queue<RewardTip> mCurrentQueue = new Queue<RewardTip>();

        private const float tipInterval = 0.15f;

        public RewardManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;
            mBehavior.StartCoroutine(TipImpl());
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        public void ProcessCurrency(JsonValue json, Transform anchor = null, string detail = null)
        {
            // Both the reward and the cost are parsed from the same JSON object.
            ProcessCurrency(RuleInfo<RewardInfo>.Create(json), RuleInfo<CostInfo>.Create(json), anchor, detail);
        }

        public void ProcessCurrency(RewardInfo reward, CostInfo cost = null, Transform anchor = null, string detail = null)
        {
            // Rewards are applied before costs.
            if (reward != null) ProcessReward(reward, anchor);
            if (cost != null) ProcessCost(cost, anchor);
        }



        /**
         * anchor 不为空才显示提示
         */
        private void ProcessCost(CostInfo costInfo, Transform anchor = null)
        {
            foreach(KnapsackItem i in costInfo.GetItems())
            {
                KnapsackManager.Instance.Cost(i.GetItemType(), i.GetNum());
                // Tips are queued only when there is an anchor, and never for item type 102.
                // CostInfoTip also skips items with a count of 0 or less.
                if (anchor != null && i.GetItemType() != 102)
                {
                    CostInfoTip(i, anchor);
                }
            }
        }

        private void ProcessReward(RewardInfo info, Transform t)
        {
            if(info == null)
            {
                return;
            }
            if(t != null)
            { 
                // The fly-in animation plays only when a target transform is given, and the items
                // are added either way.
                TweenPanelController.Instance.Init(info, t, null);
            }
            foreach(KnapsackItem i in info.GetItems())
            {
                KnapsackManager.Instance.Reward(i.GetItemType(), i.GetNum());
            }
            // Building items go to BuildingManager's collect dictionary, not to the knapsack.
            foreach(KnapsackItem i in info.GetBuildItems())
            {
                BuildingManager.Instance.ChangeCollectDict(i.GetItemType(), i.GetNum());
            }
        }

        /**
         * isTip 为True时，当消耗不足，会弹出资源不足界面。
         * isTip 默认为False，作为资源判断使用，只返回判断结果
         */
        public bool CostCheck(CostInfo info, bool isTip = false , SystemDelegate.VoidDelegate onSuccessRefreshPanel = null)
        {
            foreach(KnapsackItem i in info.GetItems())
            {
                // Returns false at the first item that is short, so later items are not checked.
                if(!KnapsackManager.Instance.IsItemEnough(i))
                {
                    if (isTip)
                    {
                        LackOfResController.Create(info, onSuccessRefreshPanel);
                    }
                    return false;
                }
            }
            return true;
        }

        public CostInfo GetLackCost(CostInfo info)
        {
            int num = 0;
            foreach (KnapsackItem i in info.GetItems())
            {
                int myCost = KnapsackManager.Instance.GetItemNum(i.GetItemType());
                // Only shortfalls count. Each is priced in item type 102, and the total is
                // returned as one cost of that type. For example, if 10 of type 101 are needed and
                // 4 are held, the shortfall is 6. With a CoinPrice of 0.3, it adds CeilToInt(1.8)
                // = 2.
                int lackNum = i.GetNum() - myCost;
                if (lackNum > 0)
                {
                    if (i.GetItemType() == 101)
                    {
                        num+=Mathf.CeilToInt( lackNum * GameConfigValuesManager.Instance.GetFloatValue("CoinPrice"));

                    }
                    else if (i.GetItemType() == 102)
                    {
                        num += lackNum;
                    }
                    else
                    {
                        // Any other item type is priced by its Diamond value from
                        // ResourcesManager, multiplied by the shortfall.
                        num += ResourcesManager.Instance.GetResourcesConfigById(i.GetItemType()).Diamond*lackNum;
                    }
                }
            }
            CostInfo backCost = RuleInfo<CostInfo>.Create(KnapsackItem.Create(102, num));
            return backCost;
        }

        private void CostInfoTip(KnapsackItem item, Transform anchor)
        {
            if (item.GetNum() > 0)
            {
                RewardTip tip = new RewardTip(item, true, anchor);
                mCurrentQueue.Enqueue(tip);
            }
        }
        /// <summary>
        /// Every RewardTip in this class is made by CostInfoTip with isCost true.
        /// </summary>
        private class RewardTip
        {
            public bool isCost;
            public KnapsackItem item;
            public Transform anchor;
            public RewardTip(KnapsackItem item, bool isCost, Transform anchor)
            {
                this.item = item;
                this.isCost = isCost;
                this.anchor = anchor;
            }
        }
      
        private IEnumerator TipImpl()
        {
            float waitTime = 0;
            while(true)
            {
                // Tips are paced by a 0.1 s tick. After a tip, waitTime goes from 0.15 to 0.05 to
                // -0.05, so the next tip comes two ticks later, about 0.2 s apart.
                if(waitTime <= 0 && mCurrentQueue.Count > 0)
                {
                    RewardTip rewardTip = mCurrentQueue.Dequeue();
                    // A tip dequeued while there is no HudItemController is dropped, not shown
                    // later.
                    if (rewardTip.anchor != null && rewardTip.isCost && HudItemController.Instance != null)
                    {
                        HudItemController.Instance.CreateCostTip(rewardTip.anchor, rewardTip.item);
                    }
                    waitTime = tipInterval;  
                }
                yield return new WaitForSeconds(0.1f);
                waitTime -= 0.1f;
            }
        }

        private void Clear()
        {
            Instance = null;
            mCurrentQueue.Clear();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        public void ResetFromServer()
        {
            // Requests command 20008 from the server. KnapsackManager.LoadNetInfo handles the
            // reply.
            SocketNetCommand command = new SocketNetCommand(20008, new SystemDelegate.NetDelegate(KnapsackManager.Instance.LoadNetInfo), null);
            SocketManager.GetInstance().Send(command);
        }
    }
    }
