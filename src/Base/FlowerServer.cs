/*
 * Produces the rewards for sending a flower and for clicking a friend's balloon, both read from
 * game config values. The methods only fill mResult. Handler sends and logs it once after the
 * switch, including for unmatched codes.
 */
namespace Base
{
    public class FlowerServer : ServerRequestHandler
    {
        public FlowerServer(LSharpBehavior behavior)
        {
			BJDebug.LogCR("--- Init ServerRequestHandler: FlowerServer"); 

            AddHandler(21197);
            AddHandler(21200);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

            switch (mCode)
            {
                case 21197://送花
                    OnSendFlower();
                    break;
                case 21200://点击气球
                    OnBallClick();
                    break;
            }

            mCmd.GetHandler().Response(mResult);
            BJDebug.LogCR(JsonUtility.ToString(mResult));

        }

        private void OnSendFlower()
        {
            JsonValue jsonValue = mCmd.FieldMap;
            JsonValue rewardInfo = GameConfigValuesManager.Instance.GetValue("GiveFlowerReward");
            JsonValue jReward = new JsonValue();
            // The config value is wrapped under a "rewardInfo" key before
            // RuleInfo<RewardInfo>.Create is called; OnBallClick builds the same shape.
            jReward.Add("rewardInfo", rewardInfo);
            RewardInfo rInfo = RuleInfo<RewardInfo>.Create(jReward);

            // Sending a flower always costs one item of type 100006.
            CostInfo cost = RuleInfo<CostInfo>.Create(KnapsackItem.Create(100006, 1));

            mResult.Add("rewardInfo", rInfo.ToJson());
            mResult.Add("costInfo", cost.ToJson());
        }

        private void OnBallClick()
        {
            JsonValue jsonValue = mCmd.FieldMap;

            JsonValue rewardInfo = GameConfigValuesManager.Instance.GetValue("receiveFlowerReward");
            JsonValue jReward = new JsonValue();
            jReward.Add("rewardInfo", rewardInfo);
            RewardInfo rInfo = RuleInfo<RewardInfo>.Create(jReward);

            // Balloon ids are strings. The sender's name, gpId and icon come from the
            // FriendBallInfo that BallManager holds for that id.
            string id = jsonValue.Get("id").GetString();
            FriendBallInfo fInfo = BallManager.Instance.GetBallInfo(id);

            mResult.Add("name", fInfo.playerInfo.Name);
            mResult.Add("gpId", fInfo.playerInfo.GpId);
            mResult.Add("icon", fInfo.playerInfo.Icon);
            mResult.Add("rewardInfo", rInfo.ToJson());
        }

    }
}
