/*
 * Handles three task request codes locally. Handler calls Init(netCmd) before reading mCode, runs
 * the matching method, then logs mResult and sends it back through the command's handler whichever
 * case ran. The daily and achievement task methods add nothing to mResult. The achievement box
 * method adds the box's reward from GameTaskManager config.
 */
namespace Base
{
	public class BuildTaskServer : ServerRequestHandler
	{
		public BuildTaskServer(LSharpBehavior behavior)
        {
			BJDebug.LogCR("--- Init ServerRequestHandler: BuildTaskServer"); 
            AddHandler(21302);
            AddHandler(21301);
            AddHandler(21304);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

            switch (mCode)
            {
                case 21302:
                    DailyTaskCompleted();
                    break;
                case 21301:
                    AchTaskCompleted();
                    break;
                case 21304:
                    AchBoxCompleted();
                    break;
            }
            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }

        void DailyTaskCompleted()
        {
           

        }

        void AchTaskCompleted()
        {

        }

        void AchBoxCompleted()
        {
            int id = mCmd.FieldMap.Get("id").GetInt();

            // If no box config exists for the requested id, no rewardInfo is added, but Handler
            // still sends the response.
            if (GameTaskManager.Instance.GetAchBoxConfig(id) != null)
            {
                mResult.Add("rewardInfo", GameTaskManager.Instance.GetAchBoxConfig(id).Reward.ToJson());
            }

        }
    }
}
