/*
 * Holds one reward box definition parsed from JSON. The point threshold comes from the ach field
 * for achievement boxes and from the active field for daily boxes.
 */
using UnityEngine;

namespace Base
{
    public class TaskRewardBoxConfig
    {
        public TaskRewardBoxConfig(JsonValue json, TaskType type)
        {
            ID = json.Get("id").GetInt();
            Reward = new RewardInfo();
            // rewardInfo is a JSON string, parsed into an object before RewardInfo reads it.
            Reward.InitInfo(JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString()));

            Type = type;
            // Any other type leaves Point at 0.
            if (Type == TaskType.Ach_Task)
            {
                Point = json.Get("ach").GetInt();
            }
            else if (Type == TaskType.Daily_Task)
            {
                Point = json.Get("active").GetInt();
            }

            Icon = json.Get("icon").GetString();
            DropID = json.Get("drop").GetInt();
        }

        public int ID { get; private set; }
        public TaskType Type { get; private set; }
        public int Point { get; private set; }
        public RewardInfo Reward { get; private set; }
        public string Icon { get; private set; }
        public int DropID { get; private set; }

    }
}
