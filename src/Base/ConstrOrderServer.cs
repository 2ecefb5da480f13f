/*
 * Handles five construction-order codes. Most copy a task payload from the request into
 * "taskInfo". DeleteTask also computes when the next refresh is allowed. Handler logs mResult and
 * sends it once after the switch, for every code.
 */
namespace Base
{
	public class ConstrOrderServer : ServerRequestHandler
	{
		public ConstrOrderServer(LSharpBehavior behavior)
		{
			BJDebug.LogCR("--- Init ServerRequestHandler: CentreTaskServer"); 
			
            AddHandler(21942);
            AddHandler(21943);
            AddHandler(21944);
            AddHandler(21945);
            AddHandler(21946);
		}
		
		public override void Handler(SocketNetCommand netCmd)
		{
			Init(netCmd);
			
            switch (mCode)
            {
                case 21942:
                    CompleteTask();
                    break;
                case 21943:
					RefreshTask();
                    break;
                case 21944:
					DiamondRefreshTask();
                    break;
                case 21945:
					DeleteTask(); 
                    break; 
                case 21946:
					RequestTask();
                    break;
            }
			BJDebug.LogCR(JsonUtility.ToString(mResult));
			mCmd.GetHandler().Response(mResult);
		}
		
		void CompleteTask()
		{
			// Complete, refresh and diamond refresh all echo the request's "newTaskInfo" field
			// unchanged as taskInfo.
			mResult.Add("taskInfo",mCmd.FieldMap.Get("newTaskInfo"));
		}
		
		void RefreshTask()
		{
			mResult.Add("taskInfo", mCmd.FieldMap.Get("newTaskInfo"));
		}
		
		void DiamondRefreshTask()
		{
            mResult.Add("taskInfo", mCmd.FieldMap.Get("newTaskInfo"));
		}
		
		void DeleteTask()
		{
			mResult.Add("id", mCmd.FieldMap.Get("id"));
			int times = mCmd.FieldMap.Get("times").GetInt();
			// refreshTime is operateTime plus the cool-down for this times count, e.g. 5000 + 600
			// = 5600. times is echoed unchanged.
			mResult.Add("refreshTime", mCmd.FieldMap.Get("operateTime").GetLong() + ConstrOrderManager.Instance.GetCdByTimes(times));
			mResult.Add("times", times);
		}
		
		void RequestTask()
		{
			// Unlike the other task methods, this one reads "taskInfoList" rather than
			// "newTaskInfo".
			mResult.Add("taskInfo", mCmd.FieldMap.Get("taskInfoList"));
		}
	}
}
