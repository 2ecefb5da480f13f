/*
 * Builds an achievement task from one JSON row and answers its visibility and completion from the
 * task manager's live data. IsOpen first checks the player level, then shows an already satisfied
 * task only when it is the last one, and otherwise requires its premise task to be satisfied.
 */
using UnityEngine;

namespace Base
{
    public class AchTaskConfig : TaskConfig
    {
        public AchTaskConfig(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            Reward = new RewardInfo();
            // The reward is stored as a JSON string inside the row, so it is parsed separately
            // before being passed to InitInfo.
            Reward.InitInfo(JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString()));

            TaskType = global::TaskType.Ach_Task;

            int tId = json.Get("taskId").GetInt();
            int tValue = json.Get("targetValue").GetInt();
            Info = new TaskInfo(tId, tValue);

            OpenLevel = json.Get("needLevel").GetInt();
            PremiseTask = json.Get("preId").GetInt();
            GroupBy = json.Get("groupBy").GetInt();

            title = json.Get("title").GetString();
        }

        public int OpenLevel { get; private set; }
        public int PremiseTask { get; private set; }
        public int GroupBy { get; private set; }

        public override bool IsOpen()
        {
            if (OpenLevel > PlayerLevelManager.Instance.currentLevel) return false;
            // A satisfied task stays visible only if IsLast is true; earlier satisfied tasks drop
            // out of the list.
            if (IsSatisfy()) return IsLast;
            // A preId of 0 means there is no premise, so the task opens as soon as the level check
            // passes.
            if (PremiseTask == 0) return true;

            return GameTaskManager.Instance.GetAchTaskConfig(PremiseTask).IsSatisfy();
        }

        public override bool IsCompleted()
        {
            // Completion compares the live counter for Info.TaskID with the target; for example, a
            // counter of 7 against a target of 5 counts as complete.
            return GetCurValue() >= Info.Value;
        }

        public override int GetCurValue()
        {
            return GameTaskManager.Instance.GetAchTaskDataValue(Info.TaskID);
        }

        public override bool IsSatisfy()
        {
            return GameTaskManager.Instance.AchSatisfyList.Contains(ID);
        }
    }
}
