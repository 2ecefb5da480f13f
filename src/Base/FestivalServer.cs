/*
 * Answers festival requests locally by pricing items from config: buying one festival knapsack
 * item, claiming a festival's building reward, and exchanging a counted amount of an item. Each
 * method writes costInfo plus rewardInfo or updateInfo into mResult. It sends the response before
 * logging it. Handler itself never responds, so other codes get no reply.
 */
using System.Collections.Generic;

namespace Base
{
    public class FestivalServer : ServerRequestHandler
    {
        public FestivalServer(LSharpBehavior behavior)
        {
            BJDebug.LogCR("--- Init ServerRequestHandler: FestivalServer");

            AddHandler(23101);
            AddHandler(23102);
            AddHandler(23103);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

            switch (mCode)
            {
                case 23101:
                    GetActiveKnap();
                    break;
                case 23102:
                    GetActiveBuild();
                    break;

                case 23103:
                    ExchangeActiveKnapsack();
                    break;
            }
        }

        void GetActiveKnap()
        {
            JsonValue jsonValue = mCmd.FieldMap;
            int type = jsonValue.Get("type").GetInt();
            ResourcesConfig conf = ResourcesManager.Instance.GetResourcesConfigById(type);
            // The price comes from the resource config of the requested type. The reward is always
            // exactly one unit of that same type.
            mResult.Add("costInfo", conf.Cost.ToJson());

            JsonValue updateInfo = JsonValue.Array();
            KnapsackItem item = KnapsackItem.Create(type, 1);
            updateInfo.Add(item.ToJson());
            mResult.Add("rewardInfo", updateInfo);
            mCmd.GetHandler().Response(mResult);
            
            BJDebug.LogCR(JsonUtility.ToString(mResult));
        }


        void GetActiveBuild()
        {
            JsonValue jsonValue = mCmd.FieldMap;
            int eventId = jsonValue.Get("eventId").GetInt();
            FestivalConfig conf = FestivalManager.Instance.GetConfig(eventId);
            
            // Only the first building item in the festival reward is used. If there is none, the
            // response is sent with neither costInfo nor updateInfo.
            List<KnapsackItem> reward = conf.Reward.GetBuildItems();
            if (reward.Count > 0)
            {
                int bid = reward[0].GetItemType();
                BuildingConfig bconf = BuildingManager.Instance.GetBuildingConfigByID(bid);
                // The cost is the building config's price for its first instance (num 1),
                // regardless of how many such buildings exist.
                mResult.Add("costInfo", bconf.GetCostInfoByNum(1).ToJson());

                // The update item's type is the building config id, and its count is taken from
                // the reward entry.
                KnapsackItem item = KnapsackItem.Create(bid, reward[0].GetNum());
                JsonValue updateInfo = JsonValue.Array();
                updateInfo.Add(item.ToJson());
                mResult.Add("updateInfo", updateInfo);
            }
            


            mCmd.GetHandler().Response(mResult);

            BJDebug.LogCR(JsonUtility.ToString(mResult));
        }

        void ExchangeActiveKnapsack()
        {
            JsonValue jsonValue = mCmd.FieldMap;
            int type = jsonValue.Get("type").GetInt();
            int count = jsonValue.Get("count").GetInt();
            ResourcesConfig conf = ResourcesManager.Instance.GetResourcesConfigById(type);

            // The per-unit cost from the resource config is passed through
            // RuleInfo<CostInfo>.Scale with the requested count. The reward below carries the same
            // count.
            mResult.Add("costInfo", RuleInfo<CostInfo>.Scale(conf.Cost, count).ToJson());

            KnapsackItem item = KnapsackItem.Create(type, count);
            JsonValue updateInfo = JsonValue.Array();
            updateInfo.Add(item.ToJson());
            mResult.Add("rewardInfo", updateInfo);

            mCmd.GetHandler().Response(mResult);

            BJDebug.LogCR(JsonUtility.ToString(mResult));
        }


    }
}
