/*
 * Handles accept, complete and skip for main tasks. Only completion adds data: the reward from the
 * task's config, found through MainTaskManager by the request's id. Accept and skip return mResult
 * untouched. Each method logs and responds itself, so Handler has no shared response.
 */
namespace Base
{
	public class MainTaskServer : ServerRequestHandler
	{
		public MainTaskServer(LSharpBehavior behavior)
        {
			BJDebug.LogCR("--- Init ServerRequestHandler: MainTaskServer"); 

            AddHandler(21305);
            AddHandler(21306);
            AddHandler(21307);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

            switch (mCode)
            {
                case 21305://领取
                    TaskRequest();
                    break;
                case 21306://完成
                    TaskComplete();
                    break;
                case 21307://跳过
                    TaskSkip();
                    break;
            }
        }

        void TaskRequest()
        {
            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }

        void TaskComplete()
        {
            int id = mCmd.FieldMap.Get("id").GetInt();
            // The reward is read from the config attached to the task info for this id, not from
            // the request.
            mResult.Add("rewardInfo", MainTaskManager.Instance.GetInfo(id).Config.Reward.ToJson());
            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }

        void TaskSkip()
        {
           
            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }
    }  
}
