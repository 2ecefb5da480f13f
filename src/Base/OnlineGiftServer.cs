/*
 * Claims an online gift. The reward of the stage named by the request's id is returned, together
 * with the id and unlock time of the following stage. OnGetOnlineGift responds and then logs, so
 * Handler sends nothing for other codes.
 */
namespace Base
{
    public class OnlineGiftServer : ServerRequestHandler
    {
        public OnlineGiftServer(LSharpBehavior behavior)
        {
            BJDebug.LogCR("--- Init ServerRequestHandler: OnlineGiftServer"); 

            AddHandler(22004);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

            switch (mCode)
            {              
			    case 22004:
                    OnGetOnlineGift();
				    break;
            }
        }

        void OnGetOnlineGift()
        {
            JsonValue updateInfo = mCmd.FieldMap;
            JsonValue onlineRewardInfo = new JsonValue();
            int id = updateInfo.Get("id").GetInt();
            long operaTime = updateInfo.Get("operaTime").GetLong();
            long nextRewardTime = 0;

            //现在所在的阶段奖励
            RewardInfo reward = new RewardInfo();
            // GetNextRewardId returns -1 when there is no later stage. In that case nextRewardTime
            // stays 0 in the response.
            int nextId = OnlineGiftManager.Instance.GetNextRewardId(id);
            OnlineGiftConfig config = OnlineGiftManager.Instance.GetGiftConfigById(id);
            reward = config.Reward;

            if (nextId != -1)
            {
                OnlineGiftConfig nextConfig = OnlineGiftManager.Instance.GetGiftConfigById(nextId);
                // The next stage unlocks its Cd after the operation time, e.g. Cd 600 and
                // operaTime 1000 give 1600.
                nextRewardTime = nextConfig.Cd + operaTime;
            }
            onlineRewardInfo.Add("nextId", nextId);
            onlineRewardInfo.Add("nextRewardTime", nextRewardTime);

            mResult.Add("rewardInfo", reward.ToJson());
            mResult.Add("onlineRewardInfo", onlineRewardInfo);
            mCmd.GetHandler().Response(mResult);
            BJDebug.LogCR(JsonUtility.ToString(mResult));
        }
    }

}
