/*
 * Answers production requests. Code 21004 either starts production on one or more buildings or
 * reaps their output. Code 21005 prices one more production queue slot, and 23104 grants a
 * building's festival reward. The methods only fill mResult. Handler sends and logs it once after
 * the switch for every code, so even an unmatched operation type gets a reply.
 */
using UnityEngine;
using System.IO;

namespace Base
{
    public class ProduceServer : ServerRequestHandler
    {
        public ProduceServer(LSharpBehavior behavior)
        {
            BJDebug.LogCR("--- Init ServerRequestHandler: ProduceServer");

            AddHandler(21004);
            AddHandler(21005);
            AddHandler(23104);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

            switch (mCode)
            {
                case 21004://产出 收获
                    produceOperate();
                    break;
                case 21005://解锁生产队列
                    UnlockQueue();
                    break;
				case 23104://领取建筑奖励

				    GetBuildReward();
				    break;
            }

            mCmd.GetHandler().Response(mResult);
            BJDebug.LogCR(JsonUtility.ToString(mResult));
        }

        void UnlockQueue()
        {
            Building building = BuildingManager.Instance.GetBuildingByID(mCmd.FieldMap.Get("buildId").GetInt());
            ProductionBuildingData data = (ProductionBuildingData)building.data;
            // The new slot count is the current count plus one. The price is looked up by the
            // current count, e.g. QueueCount 2 replies 3, priced by GetDiamondByQueue(2).
            mResult.Add("queueCount", data.QueueCount + 1);
            mResult.Add("buildId", building.ID);
            int diamond = building.config.GetDiamondByQueue(data.QueueCount);

            CostInfo cost = new CostInfo();
            cost.AddItem(KnapsackItem.Create(102, diamond));

            mResult.Add("costInfo", cost.ToJson());
        }

        /// <summary>
        /// The integer type is cast to ProduceOperateType. Values other than Produce and Reap add
        /// nothing to mResult.
        /// </summary>
        void produceOperate()
        {
            JsonValue jsonValue = mCmd.FieldMap;
            ProduceOperateType type = (ProduceOperateType)jsonValue.Get("type").GetInt();
            switch (type)
            {
                case ProduceOperateType.Produce:
                    Produce();
                    break;
                case ProduceOperateType.Reap:
                    Reap();
                    break;
            }
        }

        void Produce()
        {
            CostInfo cost = new CostInfo();
            JsonValue jRes = JsonValue.Array();

            JsonValue res = mCmd.FieldMap.Get("resProduce");
            // Each entry of resProduce is echoed with its endTime renamed to time. Each entry's
            // resource cost is added into one combined CostInfo.
            for (int i = 0; i < res.GetLength(); i++)
            {
                int buildId = res.Get(i).Get("buildId").GetInt();
                int resource = res.Get(i).Get("resource").GetInt();
                
                JsonValue jPair = new JsonValue();
                jPair.Add("buildId", buildId);
                jPair.Add("resource", resource);
                jPair.Add("time", res.Get(i).Get("endTime"));

                jRes.Add(jPair);

                cost.AddRuleInfo(ResourcesManager.Instance.GetResourcesConfigById(resource).Cost);
            }

            // resourceGainInfo is sent as an empty object, since starting production yields
            // nothing yet.
            JsonValue gain = new JsonValue();

            mResult.Add("costInfo", cost.ToJson());
            mResult.Add("resourceGainInfo", gain);
            mResult.Add("resourceInfo", jRes);
        }

        void Reap()
        {
            JsonValue gainInfo = JsonValue.Array();
            JsonValue buildIdList = mCmd.FieldMap.Get("buildIdList");
            for (int i = 0; i < buildIdList.GetLength(); i++)
            {
                // Each reaped building reports the resource in its backCell and that resource's
                // ProduceNum. The building must carry ProductionBuildingData for the cast to
                // succeed.
                int buildId = buildIdList.Get(i).GetInt();
                Building building = BuildingManager.Instance.GetBuildingByID(buildId);

                JsonValue gain = new JsonValue();
                gain.Add("buildId", buildId);
                ResourcesConfig res = ResourcesManager.Instance.GetResourcesConfigById(((ProductionBuildingData)building.data).backCell.resID);
                gain.Add("resource", res.Id);
                gain.Add("num", res.ProduceNum);
                gainInfo.Add(gain);
            }
            mResult.Add("resourceGainInfo", gainInfo);
        }


		// 领取建筑资源
		void GetBuildReward()
		{
            BJDebug.LogCG(this, JsonUtility.ToString(mCmd.FieldMap));
			int buildId = mCmd.FieldMap.Get("buildId").GetInt();
			Building building = BuildingManager.Instance.GetBuildingByID (buildId);
			// For an unknown buildId the response still goes out, but without rewardInfo or
			// endTime. Otherwise the next endTime is operaTime plus the config's ProduceTime.
			if (building != null)
			{
				mResult.Add("rewardInfo", building.config.FestivalRewardInfo.ToJson());
				mResult.Add("endTime", mCmd.FieldMap.Get("operaTime").GetLong() +  building.config.ProduceTime);
			}
		}
    }
}
