/*
 * Turns game events into task progress messages. Each public On method builds a task key as type
 * times 10000 plus a sub-key. It then broadcasts either add_task_info_value with an increment or
 * set_task_info_value with an absolute value. Only set values are also cached in countTask, where
 * GetCountTaskValue reads them. InitValue runs on build_init_finish outside visit mode; it
 * subscribes to knapsack count changes and pushes starting values for flowers, diamonds, build
 * counts, player level and resources. ClearPlayerInfo resets the cache and unsubscribes, and Clear
 * detaches the notification listeners.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class TaskEventManager : LMonoBehaviour
    {
        /// <summary>
        /// Sub-keys must stay below 10000 for GetType and GetKey to split a combined key back
        /// correctly.
        /// </summary>
        const int TASK_ID_OFFSET = 10000;

        public static TaskEventManager Instance;

        /// <summary>
        /// Diamond count seen at the previous knapsack change, used to turn a drop in diamonds into
        /// an amount spent.
        /// </summary>
        int lastDiamondNum;

        /// <summary>
        /// Latest value sent for each set-style key; add-style keys are never stored here.
        /// </summary>
        Dictionary<int, int> countTask = new Dictionary<int, int>();

        public TaskEventManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().AddListener("build_init_finish", InitValue);
        }

        void Clear()
        {
            Instance = null;
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().RemoveListener("build_init_finish", InitValue);
        }

        void InitValue()
        {
            if (GlobalConfig.isVisitModel)
                return;

            KnapsackManager.Instance.changeNumEvent += OnKnapsackChangeNumEvent;
            // The baseline is read before the first OnKnapsackChangeNumEvent call, so startup is
            // not counted as diamonds spent.
            lastDiamondNum = KnapsackManager.Instance.GetDiamond();
            OnEnvChange();
            // Seeds the flower count and that item's resource count through the same handler that
            // later changes use.
            OnKnapsackChangeNumEvent(100011);

            var list = BuildingManager.Instance.GetBuildingConfigsByType(BuildingType.All);
            for (int i = 0; i < list.Count; i++)
            {
                // Only buildings whose config allows moving get a starting build count.
                if (!list[i].CanMove) continue;

                int num = BuildingManager.Instance.GetCreateBuildingsByConfigId(list[i].Id).Count;
                SetTaskInfoValue(TaskRequestType.BuildCount, list[i].Id, num);
            }

            SetTaskInfoValue(TaskRequestType.PlayerLevel, 0, PlayerLevelManager.Instance.currentLevel);

            var resourceList = ResourcesManager.Instance.GetResourcesIdList();
            for (int i = 0; i < resourceList.Count; i++)
            {
                SetTaskInfoValue(TaskRequestType.ResCount, resourceList[i], KnapsackManager.Instance.GetItemNum(resourceList[i]));
            }
        }

        void ClearPlayerInfo()
        {
            lastDiamondNum = 0;
            countTask.Clear();

            if (KnapsackManager.Instance != null)
                KnapsackManager.Instance.changeNumEvent -= OnKnapsackChangeNumEvent;
        }

        /// <summary>
        /// Static and not cached: the increment reaches listeners only.
        /// </summary>
        static void AddTaskInfoValue(TaskRequestType type, int key, int value)
        {
            var id = GetTrueKey(type, key);
            EventNotificationCenter.GetInstance().Broadcast("add_task_info_value", id, value);
        }

        void SetTaskInfoValue(TaskRequestType type, int key, int value)
        {
            var id = GetTrueKey(type, key);
            countTask[id] = value;
            EventNotificationCenter.GetInstance().Broadcast("set_task_info_value", id, value);
        }

        public int GetCountTaskValue(int taskId)
        {
            // Returns 0 for keys never set, which includes every add-style key.
            int v = 0;
            if (countTask.ContainsKey(taskId))
                v = countTask[taskId];

            return v;
        }

        public void OnReapResources(int type, int num)
        {
            AddTaskInfoValue(TaskRequestType.ReapCropsResource, type, num);
        }

        public void OnReap(int buildId)
        {
            var config = BuildingManager.Instance.GetBuildingByID(buildId).config;
            if (config == null)
            {
                BJDebug.LogCR(string.Format("收获的建筑ID为 {0}，找不到建筑", buildId));
                return;
            }
            var type = config.Type;

            // Type 2 buildings split into config ID 2000 versus any other ID, and type 1 counts as
            // a production building. Other types report nothing.
            if (type == 2)
            {
                if (config.Id == 2000)
                    AddTaskInfoValue(TaskRequestType.ReapCrops, 0, 1);
                else
                    AddTaskInfoValue(TaskRequestType.ReapAnimal, 0, 1);
            }
            else if (type == 1)
            {
                AddTaskInfoValue(TaskRequestType.ReapProduceBuild, 0, 1);
            }
        }

        public void OnProduce(int buildId)
        {
            var config = BuildingManager.Instance.GetBuildingByID(buildId).config;
            var type = config.Type;

            // Uses the same split by building type and config ID as OnReap, mapped to the produce
            // task types.
            if (type == 2)
            {
                if (config.Id == 2000)
                    AddTaskInfoValue(TaskRequestType.ProduceCrops, 0, 1);
                else
                    AddTaskInfoValue(TaskRequestType.FeedAnimal, 0, 1);
            }
            else if (type == 1)
            {
                AddTaskInfoValue(TaskRequestType.ProduceByFactoryBuilding, 0, 1);
            }
        }

        public void OnExchangeTakeCoin(int num)
        {
            AddTaskInfoValue(TaskRequestType.ExchangeTakeCoin, 0, num);
        }

        /// <summary>
        /// Recounts the buildings for buildId through GetValueByBuildingKey and sends the count as
        /// an absolute value; isCreate is not read.
        /// </summary>
        public void OnBuildingCountChange(int buildId, bool isCreate)
        {
            var value = GetValueByBuildingKey(buildId);
            SetTaskInfoValue(TaskRequestType.BuildCount, buildId, value);
        }

        /// <summary>
        /// 交易成功
        /// </summary>
        public void OnTradeCompleted()
        {
            AddTaskInfoValue(TaskRequestType.TradeCompleted, 0, 1);
        }

        public void OnCreateShip()
        {
            AddTaskInfoValue(TaskRequestType.CreateShip, 0, 1);
        }

        public void OnGetAnimal()
        {
            AddTaskInfoValue(TaskRequestType.GetAnimal, 0, 1);
        }

        public void OnLoadingBox()
        {
            AddTaskInfoValue(TaskRequestType.LoadingBox, 0, 1);
        }

        public void OnDeliverGoods()
        {
            AddTaskInfoValue(TaskRequestType.DeliverGoods, 0, 1);
        }

        public void OnSendFlower()
        {
            AddTaskInfoValue(TaskRequestType.SendFlower, 0, 1);
        }

        public void OnEnvChange()
        {
            SetTaskInfoValue(TaskRequestType.EnvValue, 0, EnvManager.Instance.EnvResult);
        }

        void OnKnapsackChangeNumEvent(int type)
        {
            switch (type)
            {
                case 100011:
                    {
                        SetTaskInfoValue(TaskRequestType.GetFlower, 0, KnapsackManager.Instance.GetItemNum(100011));
                        break;
                    }
                case 102:
                    {
                        var diamondNum = KnapsackManager.Instance.GetDiamond();
                        // Only a decrease counts: going from 50 to 30 adds 20 to the cost task,
                        // while any increase just moves the baseline.
                        if (lastDiamondNum > diamondNum)
                        {
                            AddTaskInfoValue(TaskRequestType.CostDiamond, 0, lastDiamondNum - diamondNum);
                        }
                        lastDiamondNum = diamondNum;
                        break;
                    }
            }
            // Every changed item type, including the two handled above, also updates its
            // resource-count task.
            SetTaskInfoValue(TaskRequestType.ResCount, type, KnapsackManager.Instance.GetItemNum(type));
        }

        public void OnCompletedExplore()
        {
            AddTaskInfoValue(TaskRequestType.CompletedExplore, 0, 1);
        }

        public void OnExploreHelp()
        {
            AddTaskInfoValue(TaskRequestType.ExploreHelp, 0, 1);
        }

        public void OnExploreBox()
        {
            AddTaskInfoValue(TaskRequestType.ExploreBox, 0, 1);
        }

        public void OnCrusadePirate()
        {
            AddTaskInfoValue(TaskRequestType.ExplorePirate, 0, 1);
        }

        public void OnRoleUpgrade(int configId, int lv)
        {
            SetTaskInfoValue(TaskRequestType.RoleLv, configId, lv);
        }

        public void OnRoleWork(int configId, int workId)
        {
            // Adds workId as the increment under the configId sub-key.
            AddTaskInfoValue(TaskRequestType.RoleWork, configId, workId);
        }

        public void OnTradeIslandFavor(int islandId, int favorLv)
        {
            SetTaskInfoValue(TaskRequestType.TradeIslandFavor, islandId, favorLv);
        }

        public void OnAirshipRound()
        {
            AddTaskInfoValue(TaskRequestType.AirshipRound, 0, 1);
        }

        public void OnCentreFly()
        {
            AddTaskInfoValue(TaskRequestType.CentreFly, 0, 1);
        }

        public void OnLevelUp(int lv)
        {
            SetTaskInfoValue(TaskRequestType.PlayerLevel, 0, lv);
        }

        public void OnBindFackbook()
        {
            SetTaskInfoValue(TaskRequestType.BindFaceBook, 0, 1);
        }

        /// <summary>
        /// Keys under 1000 count all buildings of that type; larger keys count the buildings with
        /// that config ID.
        /// </summary>
        int GetValueByBuildingKey(int key)
        {
            if (key < 1000)
            {
                // 通过种类来判定
                return BuildingManager.Instance.GetBuildingsByType(key).Count;
            }
            else
            {
                return BuildingManager.Instance.GetBuildingsByConfigId(key).Count;
            }
        }

        public static int GetTrueKey(TaskRequestType type, int key)
        {
            // Example: a type whose enum value is 3 with key 2001 gives 32001, and GetType and
            // GetKey split it back into 3 and 2001.
            return (int)type * TASK_ID_OFFSET + key;
        }

        public static int TaskIdToTrueKey(int taskId)
        {
            // IDs above 10000 are taken as already combined. Smaller values are read as a bare
            // type, so 5 becomes 50000 with sub-key 0.
            if (taskId > TASK_ID_OFFSET)
                return taskId;

            return taskId * TASK_ID_OFFSET;
        }

        public static TaskRequestType GetType(int taskId)
        {
            return (TaskRequestType)(taskId / TASK_ID_OFFSET);
        }

        public static int GetKey(int taskId)
        {
            return taskId % TASK_ID_OFFSET;
        }
    }
}
