/*
 * Central store for achievement and daily tasks. On "Manager_Init" it loads the task and
 * reward-box configs. On "fetch_player_info" it loads the player's progress, claimed tasks and
 * claimed boxes, then starts listening for progress and day-change events. Configs read their
 * state back through the static Instance, so Init must run before LoadNetInfo, and ClearPlayerInfo
 * undoes what LoadNetInfo set up. Progress events update both progress tables under one key and
 * then recount claimable tasks, which is broadcast as "task_notify".
 */
using System.Diagnostics;

namespace Base
{
    using System.Collections.Generic;
    using UnityEngine;
    using Debug = BJDebug;

    public class GameTaskManager : LMonoBehaviour
    {
        private const string Config_Daily_Task_Path = "GameConfigDailyTask";
        private const string Config_Daily_Box_Path = "GameConfigDailyBox";

        private const string Config_Ach_Task_Path = "GameConfigAchieveTask";
        private const string Config_Ach_Box_Path = "GameConfigAchieveBox";

        /// <summary>
        /// Set in the constructor and cleared in Clear; configs, panels and widgets all reach this
        /// manager through it.
        /// </summary>
        public static GameTaskManager Instance;

        private Dictionary<int, AchTaskConfig> achConfigDic = new Dictionary<int, AchTaskConfig>();
        /// <summary>
        /// Keys are converted ids from TaskEventManager.TaskIdToTrueKey.
        /// </summary>
        private Dictionary<int, int> achDataDic = new Dictionary<int, int>();  // TaskId - Value
        /// <summary>
        /// Ids of achievement boxes already claimed.
        /// </summary>
        private List<int> achBoxRewardLog = new List<int>();
        /// <summary>
        /// Called after AcrossDay has reset the daily state.
        /// </summary>
        public SystemDelegate.VoidDelegate OnAcrossDay;

        /// <summary>
        /// Ids of claimed achievement tasks; null until LoadNetInfo runs.
        /// </summary>
        public List<int> AchSatisfyList { get; private set; }
        public int AchPointMax { get; private set; }
        public List<TaskRewardBoxConfig> AchBoxList { get; private set; }

        private Dictionary<int, DailyTaskConfig> dailyConfigDic = new Dictionary<int, DailyTaskConfig>();
        /// <summary>
        /// Shares its key space with achDataDic, because progress events write the same key into
        /// both tables.
        /// </summary>
        private Dictionary<int, int> dailyDataDic = new Dictionary<int, int>();  // TaskId - Value
        private List<int> dailyBoxLog = new List<int>();

        /// <summary>
        /// Ids of claimed daily tasks; a new list is created on each LoadNetInfo.
        /// </summary>
        public List<int> DailySatisfyList { get; private set; }
        public int DailyPoint { get; private set; }
        /// <summary>
        /// Highest daily box threshold, which is the full length of the daily bar.
        /// </summary>
        public int DailyPointMax { get; private set; }
        public List<TaskRewardBoxConfig> DailyBoxList { get; private set; }


        /// <summary>
        /// Registers only the lifecycle, player-info and level-up listeners here. The progress
        /// listeners wait until LoadNetInfo.
        /// </summary>
        public GameTaskManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);

            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up", OnLevelUp);
        }

        void Init()
        {
            JsonValue json;
            json = BJUtility.LoadJsonConfig(Config_Ach_Task_Path).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                AchTaskConfig config = new AchTaskConfig(json.Get(i));
                // Dictionary.Add throws on a duplicate task ID.
                achConfigDic.Add(config.ID, config);
            }

            // Premise links are resolved only after every achievement is loaded, so a premise may
            // appear anywhere in the file. It must still exist, or the indexer throws.
            foreach (AchTaskConfig config in achConfigDic.Values)
            {
                if (config.PremiseTask != 0)
                {
                    achConfigDic[config.PremiseTask].IsLast = false;
                }
            }

            AchPointMax = 0;
            AchBoxList = new List<TaskRewardBoxConfig>();
            json = BJUtility.LoadJsonConfig(Config_Ach_Box_Path).Get("root");
            for (int i = 0, length = json.GetLength(); i < length; i++)
            {
                TaskRewardBoxConfig configBox = new TaskRewardBoxConfig(json.Get(i), TaskType.Ach_Task);
                // Example: box thresholds 20, 50 and 100 give an AchPointMax of 100.
                AchPointMax = Mathf.Max(AchPointMax, configBox.Point);
                AchBoxList.Add(configBox);
            }


            json = BJUtility.LoadJsonConfig(Config_Daily_Task_Path).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                DailyTaskConfig config = new DailyTaskConfig(json.Get(i));
                dailyConfigDic.Add(config.ID, config);

                // Unlike the achievement pass, this runs while loading, so a daily premise must
                // appear earlier in the file than the task that names it.
                if (config.PremiseTask != 0)
                {
                    dailyConfigDic[config.PremiseTask].IsLast = false;
                }
            }

            DailyPointMax = 0;
            DailyBoxList = new List<TaskRewardBoxConfig>();
            json = BJUtility.LoadJsonConfig(Config_Daily_Box_Path).Get("root");
            for (int i = 0, length = json.GetLength(); i < length; i++)
            {
                TaskRewardBoxConfig configBox = new TaskRewardBoxConfig(json.Get(i), TaskType.Daily_Task);
                DailyPointMax = Mathf.Max(DailyPointMax, configBox.Point);
                DailyBoxList.Add(configBox);
            }
        }

        void Clear()
        {
            Instance = null;
            this.achConfigDic.Clear();
            this.dailyConfigDic.Clear();

            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", OnLevelUp);
        }

        private void LoadNetInfo(JsonValue json)
        {
            DailySatisfyList = new List<int>();
            JsonUtility.CopyJsonToIntList(json.Get("receivedDailyTask"), DailySatisfyList);
            JsonUtility.CopyJsonToIntList(json.Get("receivedActiveReward"), dailyBoxLog);
            // Needs the daily configs from Init, because points come from each claimed task's
            // config.
            CalcDailyPoint();

            JsonValue dailyArray = json.Get("dailyTaskInfo");
            for (int i = 0, length = dailyArray.GetLength(); i < length; i++)
            {
                int configId = dailyArray.Get(i).Get("dailyTask").GetInt();
                DailyTaskConfig config = GetDailyTaskConfig(configId);
                // Progress rows for unknown daily task ids are skipped.
                if (config == null)
                {
                    continue;
                }
                int value = dailyArray.Get(i).Get("dtv").GetInt();
                // Stored under the converted TaskID so that DailyTaskConfig.GetCurValue finds it.
                dailyDataDic[config.Info.TaskID] = value;
            }

            AchSatisfyList = new List<int>();
            JsonUtility.CopyJsonToIntList(json.Get("receivedAchieveTask"), AchSatisfyList);
            JsonUtility.CopyJsonToIntList(json.Get("receivedAchievePoint"), achBoxRewardLog);
            JsonValue achArray = json.Get("achieveTaskInfo");
            for (int i = 0, length = achArray.GetLength(); i < length; i++)
            {
                int trueKey = TaskEventManager.TaskIdToTrueKey(achArray.Get(i).Get("achieveTaskId").GetInt());
                int value = achArray.Get(i).Get("currentValue").GetInt();
                achDataDic[trueKey] = value;
            }

            // These handlers write into the lists created above, so they are registered only once
            // player data exists.
            EventNotificationCenter.GetInstance().AddListener("across_day", AcrossDay);
            EventNotificationCenter.GetInstance().AddListener<int, int>("add_task_info_value", AddTaskInfoValue);
            EventNotificationCenter.GetInstance().AddListener<int, int>("set_task_info_value", SetTaskInfoValue);

            // Applies level-based reward amounts for the current level; the arguments are ignored.
            OnLevelUp(0, 0);
        }

        /// <summary>
        /// Requires LoadNetInfo to have run, since it clears lists that LoadNetInfo creates.
        /// </summary>
        private void ClearPlayerInfo()
        {
            achDataDic.Clear();
            AchSatisfyList.Clear();
            achBoxRewardLog.Clear();

            dailyDataDic.Clear();
            DailySatisfyList.Clear();
            dailyBoxLog.Clear();

            EventNotificationCenter.GetInstance().RemoveListener<int, int>("add_task_info_value", AddTaskInfoValue);
            EventNotificationCenter.GetInstance().RemoveListener<int, int>("set_task_info_value", SetTaskInfoValue);
            EventNotificationCenter.GetInstance().RemoveListener("across_day", AcrossDay);
        }

        /// <summary>
        /// Returns null for an unknown id, whereas GetAchTaskConfig throws.
        /// </summary>
        public DailyTaskConfig GetDailyTaskConfig(int id)
        {
            DailyTaskConfig config = dailyConfigDic.ContainsKey(id) ? dailyConfigDic[id] : null;
            return config;
        }

        /// <summary>
        /// Order follows dictionary enumeration; the panels sort the result.
        /// </summary>
        public List<DailyTaskConfig> GetOpenDailyTaskConfigs()
        {
            List<DailyTaskConfig> list = new List<DailyTaskConfig>();
            foreach (DailyTaskConfig config in dailyConfigDic.Values)
            {
                if (config.IsOpen())
                {
                    list.Add(config);
                }
            }
            return list;
        }

        public List<AchTaskConfig> GetOpenAchTaskConfigs()
        {
            List<AchTaskConfig> list = new List<AchTaskConfig>();
            foreach (AchTaskConfig config in achConfigDic.Values)
            {
                if (config.IsOpen())
                {
                    list.Add(config);
                }
            }
            return list;
        }

        public void AcrossDay()
        {
            dailyDataDic.Clear();
            DailySatisfyList.Clear();
            // DailySatisfyList is now empty, so this sets DailyPoint to 0.
            CalcDailyPoint();
            dailyBoxLog.Clear();

            if (OnAcrossDay != null)
            {
                OnAcrossDay();
            }
        }

        private void OnLevelUp(int pre, int cur)
        {
            // Rescales every daily task's rewards from the current level config.
            foreach (DailyTaskConfig dailyTask in dailyConfigDic.Values)
            {
                dailyTask.UpdateRewardExp();
            }
        }

        /// <summary>
        /// Counts open, completed and unclaimed tasks of both kinds, then broadcasts the count and
        /// returns it.
        /// </summary>
        public int CheckNotify()
        {
            int notify = 0;
            foreach (AchTaskConfig config in achConfigDic.Values)
            {
                if (config.IsOpen() && config.IsCompleted() && !config.IsSatisfy())
                {
                    notify++;
                }
            }
            foreach (DailyTaskConfig config in dailyConfigDic.Values)
            {
                if (config.IsOpen() && config.IsCompleted() && !config.IsSatisfy())
                {
                    notify++;
                }
            }

            EventNotificationCenter.GetInstance().Broadcast("task_notify", notify);
            return notify;
        }

        public int GetAchTaskDataValue(int taskId)
        {
            // An untracked key reads as 0.
            return achDataDic.ContainsKey(taskId) ? achDataDic[taskId] : 0;
        }

        private void SetAchTaskDataValue(int key, int value)
        {
            achDataDic[key] = value;
        }

        public int GetDailyDataValue(int taskId)
        {
            return dailyDataDic.ContainsKey(taskId) ? dailyDataDic[taskId] : 0;
        }

        private void SetDailyDataValue(int taskId, int value)
        {
            dailyDataDic[taskId] = value;
        }

        /// <summary>
        /// Example: daily value 3, achievement value 10 and num 2 become 5 and 12.
        /// </summary>
        private void AddTaskInfoValue(int taskId, int num)
        {
            SetDailyDataValue(taskId, GetDailyDataValue(taskId) + num);
            SetAchTaskDataValue(taskId, GetAchTaskDataValue(taskId) + num);
            this.CheckNotify();
        }

        private void SetTaskInfoValue(int taskId, int num)
        {
            SetDailyDataValue(taskId, num);
            SetAchTaskDataValue(taskId, num);
            this.CheckNotify();
        }

        public AchTaskConfig GetAchTaskConfig(int id)
        {
            return achConfigDic[id];
        }

        /// <summary>
        /// Linear search; returns null when no box matches.
        /// </summary>
        public TaskRewardBoxConfig GetAchBoxConfig(int id)
        {
            for (int i = 0; i < AchBoxList.Count; i++)
            {
                if (AchBoxList[i].ID == id)
                {
                    return AchBoxList[i];
                }
            }
            return null;
        }

        public void AchTaskCompleted(int taskId, Transform trans)
        {
            // Pays out the reward before recording the claim, then recounts notifications. It is
            // called after the server confirms the claim.
            RewardManager.Instance.ProcessCurrency(GetAchTaskConfig(taskId).Reward, null, trans);
            AchSatisfyList.Add(taskId);
            this.CheckNotify();
            EventNotificationCenter.GetInstance().Broadcast("taskpanel_achieve_guide",
                "taskpanel_achieve_guide");            
        }

        public void DailyTaskCompleted(int taskId, Transform trans)
        {
            RewardManager.Instance.ProcessCurrency(GetDailyTaskConfig(taskId).Reward, null, trans);
            DailySatisfyList.Add(taskId);
            // DailyPoint is updated before CheckNotify and the guide broadcast, so both see the
            // new total.
            CalcDailyPoint();
            this.CheckNotify();
            EventNotificationCenter.GetInstance().Broadcast("taskpanel_active_day_guide",
                "taskpanel_active_day_guide");            
        }

        public bool IsBoxGot(TaskRewardBoxConfig boxConfig)
        {
            return boxConfig.Type == TaskType.Ach_Task ? achBoxRewardLog.Contains(boxConfig.ID) : dailyBoxLog.Contains(boxConfig.ID);
        }

        public bool IsBoxCompleted(TaskRewardBoxConfig boxConfig)
        {
            if (boxConfig.Type == TaskType.Ach_Task)
            {
                // Achievement boxes compare the held count of item 100009; daily boxes compare
                // DailyPoint.
                return KnapsackManager.Instance.GetItemNum(100009) >= boxConfig.Point;
            }
            else
            {
                return Instance.DailyPoint >= boxConfig.Point;
            }
        }

        public void GetBox(TaskRewardBoxConfig boxConfig)
        {
            // Only records the box as claimed; it grants nothing.
            if (boxConfig.Type == TaskType.Ach_Task)
            {
                achBoxRewardLog.Add(boxConfig.ID);
            }
            else
            {
                dailyBoxLog.Add(boxConfig.ID);
            }
        }

        public int GetDailyOpenPoint()
        {
            int point = 0;
            // Counts every task unlocked by level, whatever its premise or claim state. Example:
            // tasks at levels 1, 5 and 10 worth 10, 20 and 30 points give 30 at level 6.
            foreach (DailyTaskConfig config in dailyConfigDic.Values)
            {
                if (PlayerLevelManager.Instance.currentLevel >= config.OpenLevel)
                {
                    point += config.Reward.GetItem(100008).GetNum();
                }
            }
            return point;
        }

        /// <summary>
        /// Ids in DailySatisfyList that are missing from the daily config add no points.
        /// </summary>
        private void CalcDailyPoint()
        {
            int point = 0;
            for (int i = 0; i < DailySatisfyList.Count; i++)
            {
                // Example: claimed tasks worth 10 and 15 give a DailyPoint of 25.
                DailyTaskConfig config = GetDailyTaskConfig(DailySatisfyList[i]);
                if (config != null)
                {
                    point += config.DailyPoint;
                }
            }
            DailyPoint = point;
        }
    }
}
