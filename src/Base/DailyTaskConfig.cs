/*
 * Builds one daily task from a JSON config row: its target, unlock level, premise task, activity
 * points and reward list. The constructor adds item 100003 with count 1 and item 100008 with count
 * DailyPoint to the parsed rewards. UpdateRewardExp rescales items 100003 and 101 from the current
 * level's TaskValue. The open, completed and claimed checks read live progress from
 * GameTaskManager.Instance.
 */
using System.Diagnostics;

namespace Base
{
    using UnityEngine;
    using Debug = BJDebug;

    public class DailyTaskConfig : TaskConfig
    {
        /// <summary>
        /// The configured count of item 101, kept so that each rescale starts from the original
        /// amount rather than from an already scaled one.
        /// </summary>
        private int baseCoinNum;

        public DailyTaskConfig(JsonValue json)
        {
            ID = json.Get("taskId").GetInt();
            Info = new TaskInfo(json.Get("type").GetInt(), 0);
            Info.Value = json.Get("targetValue").GetInt();
            OpenLevel = json.Get("taskLevelStart").GetInt();

            Reward = new RewardInfo();
            Reward.InitInfo(JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString()));
            Reward.AddItem(KnapsackItem.Create(100003, 1));
            baseCoinNum = Reward.GetItem(101).GetNum();

            ExpScale = json.Get("exp").GetFloat();
            BaseExp = json.Get("baseExp").GetInt();
            PremiseTask = json.Get("premiseTask").GetInt();
            DailyPoint = json.Get("activeExp").GetInt();
            Reward.AddItem(KnapsackItem.Create(100008, DailyPoint));

            TaskType = global::TaskType.Daily_Task;
            title = json.Get("taskContent").GetString();
        }

        public int DailyPoint { get; private set; }

        public float ExpScale { get; private set; }
        public int BaseExp { get; private set; }

        public int PremiseTask { get; private set; }
        public int OpenLevel { get; private set; }

        public void UpdateRewardExp()
        {
            // Example: TaskValue 3, ExpScale 1.5 and BaseExp 10 give FloorToInt(4.5) + 10 = 14 for
            // item 100003; with baseCoinNum 20, item 101 becomes 60.
            PlayerLevelConfig config = PlayerLevelManager.Instance.currentConfig;
            Reward.GetItem(100003).SetNum(Mathf.FloorToInt(config.TaskValue * ExpScale) + BaseExp);
            Reward.GetItem(101).SetNum(Mathf.FloorToInt(config.TaskValue * baseCoinNum));
        }

        public override bool IsOpen()
        {
            // An unclaimed task needs the player level to reach OpenLevel and needs its premise,
            // if any, to be claimed. A claimed task stays open only if IsLast, meaning no other
            // task names it as premise.
            if(!IsSatisfy()){
                if (OpenLevel > PlayerLevelManager.Instance.currentLevel)
                {
                    return false;
                }
                if (PremiseTask == 0)
                {
                    return true;
                }
                else
                {
                    return GameTaskManager.Instance.GetDailyTaskConfig(PremiseTask).IsSatisfy();
                }
            }
            return IsLast;
        }

        public override bool IsCompleted()
        {
            return GetCurValue() >= Info.Value;
        }

        public override int GetCurValue()
        {
            // Progress is keyed by the converted TaskID, the same key LoadNetInfo and
            // AddTaskInfoValue write.
            return GameTaskManager.Instance.GetDailyDataValue(Info.TaskID);
        }

        public override bool IsSatisfy()
        {
            return GameTaskManager.Instance.DailySatisfyList.Contains(ID);
        }
    }
}
