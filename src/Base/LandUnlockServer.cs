/*
 * Answers the land unlock code by returning the area id and the cost from that area's config.
 * UnLockLand sends the response and then logs it. Handler does not respond, so any other code goes
 * unanswered.
 */
namespace Base
{
    public class LandUnlockServer : ServerRequestHandler
    {
        public LandUnlockServer(LSharpBehavior behavior)
        {
            BJDebug.LogCR("--- Init ServerRequestHandler: LandUnlockServer"); 

            AddHandler(21122);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

       
            switch(mCode)
            {
                case 21122://领取陨石
                    UnLockLand();
				    break;
            }

        }

        void UnLockLand()
        {  
            JsonValue jsonValue = mCmd.FieldMap;
            int id = jsonValue.Get("areaId").GetInt();

            AreaConfig cfg = LandUnlockManager.Instance.GetAreaConfig(id);

            mResult.Add("areaId", id);
            // The price is read entirely from the area's config. Nothing from the request besides
            // areaId is used.
            mResult.Add("costInfo", cfg.Cost.ToJson());

            mCmd.GetHandler().Response(mResult);

            BJDebug.LogCR(JsonUtility.ToString(mResult));
        }

      

    }

}
