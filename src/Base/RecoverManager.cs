/*
 * Runs a recurring recovery offer whose state the server keeps. Each offer is either a filled cost
 * and reward pair or an empty slot that waits until NextTime. Config is read on Manager_Init.
 * Player info from fetch_player_info decides whether the slot is locked below a level, already
 * filled, overdue, or still waiting. When a slot is due, RequestRecover rolls a cost from owned
 * warehouse items, derives a reward from it and sends both. Completing or deleting the offer
 * proposes a random next time and restarts the wait. Listeners to OnDataEvent are told whenever
 * IsNull flips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class RecoverManager : LMonoBehaviour
    {
        /// <summary>
        /// Polling period, in seconds, of the wait coroutine.
        /// </summary>
        private const int WAIT_TIME = 30;
        /// <summary>
        /// Added to NextTime when no cost can be rolled. It uses the same units as GameManager's
        /// current time.
        /// </summary>
        private const int DELAY_TIME = 60;

        public static RecoverManager Instance;

        private bool isNull;
        public SystemDelegate.VoidDelegate OnDataEvent;
        private float recoverScaleMin;
        private float recoverScaleMax;

        private int RecoverIntervalsMin;

        private int RecoverIntervalsMax;

        private int warehouse8000Num;

        private int warehouse8001Num;

        private float recoverNumScaleMin;

        private float recoverNumScaleMax;

        /// <summary>
        /// Tracks whether the level-up listener is attached, so ClearPlayerInfo removes it only
        /// when it was added.
        /// </summary>
        private bool addLevelUpListener;

        private int recoverOpenLevel;

        private Coroutine waitCoroutine;

        public RecoverManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance()
                .AddListener("player_info_clear", ClearPlayerInfo);
        }

        /// <summary>
        /// True means no offer is currently held. Setting the same value again raises no event.
        /// </summary>
        public bool IsNull
        {
            get { return isNull; }
            set
            {
                if (isNull == value)
                {
                    return;
                }
                isNull = value;
                if (OnDataEvent != null)
                {
                    OnDataEvent();
                }
            }
        }

        public long NextTime { get; private set; }

        public CostInfo Cost { get; private set; }

        public RewardInfo Reward { get; private set; }

        public int RecoverShowTimeMin { get; private set; }

        public int RecoverShowTimeMax { get; private set; }

        private void InitConfig()
        {
            recoverScaleMin = GameConfigValuesManager.Instance.GetFloatValue("RecoverScaleMin");
            recoverScaleMax = GameConfigValuesManager.Instance.GetFloatValue("RecoverScaleMax");
            RecoverIntervalsMin = GameConfigValuesManager.Instance.GetIntValue("RecoverIntervalsMin");
            RecoverIntervalsMax = GameConfigValuesManager.Instance.GetIntValue("RecoverIntervalsMax");
            warehouse8000Num = GameConfigValuesManager.Instance.GetIntValue("Warehouse8000RecoverNum");
            warehouse8001Num = GameConfigValuesManager.Instance.GetIntValue("Warehouse8001RecoverNum");
            recoverNumScaleMin = GameConfigValuesManager.Instance.GetFloatValue("RecoverNumScaleMin");
            recoverNumScaleMax = GameConfigValuesManager.Instance.GetFloatValue("RecoverNumScaleMax");
            recoverOpenLevel = GameConfigValuesManager.Instance.GetIntValue("RecoverLimitLevel");
            RecoverShowTimeMin = GameConfigValuesManager.Instance.GetIntValue("RecoverShowTimeMin");
            RecoverShowTimeMax = GameConfigValuesManager.Instance.GetIntValue("RecoverShowTimeMax");
        }

        private void Clear()
        {
            Instance = null;
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance()
                .RemoveListener("player_info_clear", ClearPlayerInfo);
        }

        private void LoadNetInfo(JsonValue json)
        {
            // Below the unlock level the slot is marked empty, and level-ups are watched so the
            // first request waits for the unlock.
            if (PlayerLevelManager.Instance.currentLevel < recoverOpenLevel)
            {
                IsNull = true;
                addLevelUpListener = true;
                EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up",
                    OnLevelUp);
                return;
            }

            JsonValue jsonRecover = json.Get("recoverInfo");
            NextTime = jsonRecover.Get("nextTime").GetLong();
            // The slot counts as filled only when the server status equals CollectionState.Wait;
            // then cost and reward are read from the same JSON.
            IsNull = jsonRecover.Get("status").GetInt() != (int) CollectionState.Wait;
            if (!IsNull)
            {
                Cost = RuleInfo<CostInfo>.Create(jsonRecover);
                Reward = RuleInfo<RewardInfo>.Create(jsonRecover);
            }
            else if (NextTime < GameManager.GetInstance().GetCurrentTime())
            {
                RequestRecover();
            }
            else
            {
                StartWait();
            }
        }

        private void OnLevelUp(int pre, int cur)
        {
            if (cur >= recoverOpenLevel)
            {
                addLevelUpListener = false;
                EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up",
                    OnLevelUp);
                RequestRecover();
            }
        }

        private void ClearPlayerInfo()
        {
            if (addLevelUpListener)
            {
                addLevelUpListener = false;
                EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up",
                    OnLevelUp);
            }
        }

        /// <summary>
        /// Stops any running wait first, so only one polling coroutine exists at a time.
        /// </summary>
        private void StartWait()
        {
            if (waitCoroutine != null)
            {
                StopCoroutine(waitCoroutine);
            }
            waitCoroutine = StartCoroutine(_StartWait());
        }

        private IEnumerator _StartWait()
        {
            // Polls every WAIT_TIME seconds. The loop ends once the slot is filled or NextTime is
            // reached, and then a request is sent.
            while (IsNull && NextTime > GameManager.GetInstance().GetCurrentTime())
            {
                yield return new WaitForSeconds(WAIT_TIME);
            }
            RequestRecover();
        }

        public void RequestRecover()
        {
            SocketNetCommand cmd = new SocketNetCommand(22101, (json) =>
            {
                Cost = RuleInfo<CostInfo>.Create(json);
                Reward = RuleInfo<RewardInfo>.Create(json);
                IsNull = false;
            }, null);
            CostInfo info = InitCostInfo();
            if (info == null || info.GetItems().Count == 0)
            {
                // The delay builds on the later of NextTime and now. With NextTime 1000 and now
                // 1200, the new NextTime is 1260.
                NextTime = Math.Max(NextTime, GameManager.GetInstance().GetCurrentTime()) + DELAY_TIME;
                StartWait();
                return;
            }
            RewardInfo rewardInfo = CalcRewardByCost(info);
            cmd.AddField("costInfo", info.ToJson());
            cmd.AddField("rewardInfo", rewardInfo.ToJson());
            // The reply handler fills Cost and Reward from the server's JSON, not from the values
            // sent, and marks the slot filled.
            SocketDelayManager.Instance.SendDelay(cmd);
        }

        public void CompleteRecover(Transform anchor)
        {
            SocketNetCommand cmd = new SocketNetCommand(22102, (json) =>
            {
                RewardManager.Instance.ProcessCurrency(Reward, Cost, anchor);
                NextTime = json.Get("nextTime").GetLong();
                IsNull = true;
                StartWait();
            }, null);
            // Unity's integer Random.Range excludes its maximum, so the proposed gap runs from
            // RecoverIntervalsMin to RecoverIntervalsMax minus one. The server's nextTime in the
            // reply is what gets stored.
            cmd.AddField("nextTime",
                GameManager.GetInstance().GetCurrentTime() + UnityEngine.Random.Range(RecoverIntervalsMin, RecoverIntervalsMax));
            SocketDelayManager.Instance.SendDelay(cmd);
        }

        public void DeleteRecover()
        {
            SocketNetCommand cmd = new SocketNetCommand(22103, (json) =>
            {
                NextTime = json.Get("nextTime").GetLong();
                IsNull = true;
                StartWait();
            }, null);
            cmd.AddField("nextTime",
                GameManager.GetInstance().GetCurrentTime() + UnityEngine.Random.Range(RecoverIntervalsMin, RecoverIntervalsMax));
            SocketDelayManager.Instance.SendDelay(cmd);
        }

        /// <summary>
        /// Prices the first cost item. The result is floor(PriceMin × count × a random float in
        /// [recoverScaleMin, recoverScaleMax]), and it is never below 1. PriceMin 5, count 4 and
        /// scale 0.5 give 10; a scale of 0.04 gives floor(0.8) = 0, which is raised to 1. The
        /// reward is in item 101.
        /// </summary>
        private RewardInfo CalcRewardByCost(CostInfo cost)
        {
            KnapsackItem item = cost.GetItems()[0];
            ResourcesConfig resourcesConfig = ResourcesManager.Instance.GetResourcesConfigById(item.GetItemType());
            int num =
                Mathf.FloorToInt(resourcesConfig.PriceMin * item.GetNum() *
                                 UnityEngine.Random.Range(recoverScaleMin, recoverScaleMax));
            RewardInfo rewardInfo = RuleInfo<RewardInfo>.Create(KnapsackItem.Create(101, Mathf.Max(1, num)));
            return rewardInfo;
        }

        /// <summary>
        /// Pools the largest owned stacks from warehouses 8000 and 8001 and picks one at random. It
        /// asks for floor(count × a random float in [recoverNumScaleMin, recoverNumScaleMax]), at
        /// least 1, so a stack of 20 at scale 0.3 asks for 6. Returns null when both pools are
        /// empty.
        /// </summary>
        private CostInfo InitCostInfo()
        {
            List<KnapsackItem> typeList = new List<KnapsackItem>();
            typeList.AddRange(GetRollListByWarehouseId(8000, warehouse8000Num));
            typeList.AddRange(GetRollListByWarehouseId(8001, warehouse8001Num));
            if (typeList.Count == 0)
            {
                return null;
            }
            KnapsackItem item = typeList[UnityEngine.Random.Range(0, typeList.Count)];
            int num = Mathf.FloorToInt(item.GetNum()*
                                 UnityEngine.Random.Range(recoverNumScaleMin, recoverNumScaleMax));
            KnapsackItem newItem = KnapsackItem.Create(item.GetItemType(), Mathf.Max(1, num));
            CostInfo costInfo = RuleInfo<CostInfo>.Create(newItem);
            return costInfo;
        }

        /// <summary>
        /// Keeps recoverable configs the player owns at least one of, sorts them by held count from
        /// most to least, and returns at most num of them.
        /// </summary>
        private List<KnapsackItem> GetRollListByWarehouseId(int warehouseId, int num)
        {
            List<KnapsackItem> ItemList = new List<KnapsackItem>();
            List<ResourcesConfig> configList = ResourcesManager.Instance.GetResourcesByWarehouse(warehouseId);
            for (int i = 0; i < configList.Count; i++)
            {
                ResourcesConfig resourcesConfig = configList[i];
                if (!resourcesConfig.CanRecover)
                {
                    continue;
                }
                if (KnapsackManager.Instance.GetItemNum(resourcesConfig.Id) == 0)
                {
                    continue;
                }
                ItemList.Add(KnapsackManager.Instance.GetItem(resourcesConfig.Id));
            }
            ItemList.Sort(ItemSort);
            return ItemList.GetRange(0, Mathf.Min(ItemList.Count, num));
        }

        /// <summary>
        /// Compares y before x, which gives a descending order.
        /// </summary>
        private static int ItemSort(KnapsackItem x, KnapsackItem y)
        {
            return (y.GetNum() - x.GetNum());
        }
    }
}
