/*
 * Answers three chat codes locally. World and private chat send mResult back with nothing added.
 * Clearing the cool-down prices the time left before the next world chat is allowed. Each method
 * responds and then logs, so Handler sends nothing for a code outside the switch.
 */
using UnityEngine;

namespace Base
{
    public class ChatServer : ServerRequestHandler
    {
        public ChatServer(LSharpBehavior behavior)
        {
			BJDebug.LogCR("--- Init ServerRequestHandler: ChatServer"); 
            AddHandler(21242);
            AddHandler(21243);
            AddHandler(21245);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

            switch (mCode)
            {
                case 21242:
                    OnWorldChat();
                    break;
                case 21243:
                    OnPrivateChat();
                    break;
                case 21245:
                    OnCdClear();
                    break;
            }
        }

        void OnWorldChat()
        {
            mCmd.GetHandler().Response(mResult);
            BJDebug.LogCR(JsonUtility.ToString(mResult));
        }
        void OnPrivateChat()
        {
            mCmd.GetHandler().Response(mResult);
            BJDebug.LogCR(JsonUtility.ToString(mResult));
        }

        void OnCdClear()
        {
            JsonValue jsonValue = mCmd.FieldMap;
            // Remaining wait is NextWorldChatTime minus now, e.g. 1500 - 1200 = 300. That value is
            // cast to int and priced by TimeCostManager; it is negative once the cool-down has
            // already passed.
            long time = ChatManager.Instance.NextWorldChatTime - GameManager.GetInstance().GetCurrentTime();
            CostInfo cost = TimeCostManager.Instance.GetCostByTime(TimeCostType.WorldChatCD, (int)time);
            mResult.Add("costInfo",cost.ToJson());
            mCmd.GetHandler().Response(mResult);
            BJDebug.LogCR(JsonUtility.ToString(mResult));
        }

    }
}
