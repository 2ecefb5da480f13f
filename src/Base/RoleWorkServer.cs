/*
 * Runs role building jobs: taking a job, completing it, upgrading the building, and returning task
 * info. Both 21503 and 21505 go to TaskComplete, which tells them apart by mCode. Every method
 * except GetTaskInfo reads RoleBuildingData from the building named by buildId, and each logs and
 * responds itself. Handler does nothing for other codes.
 */
using UnityEngine;

namespace Base
{
    public class RoleWorkServer : ServerRequestHandler
	{
		public RoleWorkServer(LSharpBehavior behavior)
		{
			BJDebug.LogCR("--- Init ServerRequestHandler: RoleWorkServer");
			AddHandler(21502);
			AddHandler(21503);
			AddHandler(21504);
			AddHandler(21505);
			AddHandler(21506);
		}

		public override void Handler(SocketNetCommand netCmd)
		{
			Init(netCmd);

			switch (mCode)
			{
			case 21502:
				GetTask();
				break;
			case 21503:
				TaskComplete();
				break;
			case 21504:
				Upgrade();
				break;
            case 21505:
                TaskComplete();
                break;
            case 21506:
                GetTaskInfo();
                break;
			}

		}

		// 领取任务
		void GetTask( )
		{
			Building building = BuildingManager.Instance.GetBuildingByID (mCmd.FieldMap.Get ("buildId").GetInt ());
			RoleBuildingData data = (RoleBuildingData)building.data;
            RoleWorkInfo info = data.GetRoleWorkInfo(mCmd.FieldMap.Get("jobId").GetInt() );//根据工作类型读取工作信息

            RoleWorkConfig temp = RoleWorkManager.Instance.GetConfig(info.ID);//读取工作信息的配置


            // The job ends LimitTime after the request's startTime, e.g. 1000 + 3600 = 4600. The
            // job's own cost is charged when it is taken.
            mResult.Add("endTime", mCmd.FieldMap.Get("startTime").GetLong() + temp.LimitTime);

            mResult.Add("costInfo", info.Cost.ToJson());

			BJDebug.LogCR(JsonUtility.ToString(mResult));
			mCmd.GetHandler().Response(mResult);
		}

		//任务完成
		void TaskComplete()
		{
			Building building = BuildingManager.Instance.GetBuildingByID (mCmd.FieldMap.Get ("buildId").GetInt ());
			RoleBuildingData data = (RoleBuildingData)building.data;
            // The job is found by the building's current WorkID, not by a field in the request.
            RoleWorkInfo info = data.GetRoleWorkInfo(data.WorkID);

            // The job's cost was paid when it was taken; a finish for diamonds (21505) pays for the time left.
            mResult.Add("costInfo", mCode == 21505 ? TimeCostManager.Instance.GetCostByTime(TimeCostType.RoleTask, (int)(data.EndTime - mCmd.FieldMap.Get("operaTime").GetLong())).ToJson() : JsonValue.Array());

            // Both codes grant the job's reward. For 21505 with EndTime 2000 and operaTime 1700,
            // the remaining 300 is what GetCostByTime prices.
            mResult.Add("rewardInfo", info.Reward.ToJson());

			BJDebug.LogCR(JsonUtility.ToString(mResult));
			mCmd.GetHandler().Response(mResult);
		}

        void Upgrade()
        {

            Building building = BuildingManager.Instance.GetBuildingByID(mCmd.FieldMap.Get("buildId").GetInt());
            RoleBuildingData data = (RoleBuildingData)building.data;

            // The cost is the building config's price for the next level (Level + 1).
            mResult.Add("costInfo", data.build.config.GetCostInfoByNum(data.Level + 1).ToJson());

            // The next level's reward from RoleRewardManager is passed through
            // RuleInfo<RewardInfo>.Scale with factor 2 before being sent.
            RewardInfo reward = RuleInfo<RewardInfo>.Scale(RoleRewardManager.Instance.GetRewardInfo(data.ConfigId, data.Level + 1), 2);
 
            mResult.Add("rewardInfo", reward.ToJson());

            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }

        void GetTaskInfo()
        {
            // Task info is echoed unchanged from the request.
            mResult.Add("taskInfo", mCmd.FieldMap.Get("taskInfo"));
            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }
        
	}

}
