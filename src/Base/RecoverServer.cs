/*
 * Answers the three recover codes by echoing request fields. The request code copies the costInfo
 * and rewardInfo given in the request. Complete and cancel both copy nextTime. Handler logs and
 * sends mResult once after the switch for every code.
 */
using UnityEngine;

namespace Base
{
    public class RecoverServer : ServerRequestHandler
    {
        public RecoverServer(LSharpBehavior behavior)
        {
            BJDebug.LogCR("--- Init ServerRequestHandler: RecoverServer");
            AddHandler(22101);
            AddHandler(22102);
            AddHandler(22103);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

            switch (mCode)
            {
                case 22101:
                    RequestRecover();
                    break;
                case 22102:
                    CompleteRecover();
                    break;
                case 22103:
                    CancelRecover();
                    break;
            }

            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }

        void RequestRecover()
        {
            // Nothing is computed here; cost and reward are returned exactly as the request
            // supplied them.
            mResult.Add("costInfo", mCmd.FieldMap.Get("costInfo"));
            mResult.Add("rewardInfo", mCmd.FieldMap.Get("rewardInfo"));
        }

        void CompleteRecover()
        {
            mResult.Add("nextTime", mCmd.FieldMap.Get("nextTime"));
        }

        void CancelRecover()
        {
            mResult.Add("nextTime", mCmd.FieldMap.Get("nextTime"));
        }
    }
}
