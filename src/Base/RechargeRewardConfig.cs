/*
 * Builds one recharge milestone from a config entry: its id, the recharge total it needs, and a
 * RewardInfo parsed from the rewardInfo field, which holds JSON as a string and is parsed a second
 * time.
 */
using LitJson;

namespace Base
{
    public class RechargeRewardConfig
    {
        public RechargeRewardConfig(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            RechargeMoney = json.Get("rechargeMoney").GetInt();

            JsonValue reward = JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString());
            Reward = new RewardInfo();
            Reward.InitInfo(reward);
        }

        public int ID { get; private set; }
        public int RechargeMoney { get; private set; }
        public RewardInfo Reward { get; private set; }
        public RewardInfo BuildReward { get; private set; }
    }
}
