/*
 * Registers three reward codes whose cases add nothing. Each request, including any unmatched
 * code, gets mResult back unchanged through one response after the switch.
 */
namespace Base
{
    public class GetRewardServer : ServerRequestHandler
    {
        public GetRewardServer(LSharpBehavior behavior)
        {
            BJDebug.LogCR("--- Init ServerRequestHandler: GiftServer"); 

            AddHandler(21801);
            AddHandler(21962);
            AddHandler(21966);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

       
            switch (mCode)
            {
                case 21801://领取内购代金券 四天礼包
				    break;
				case 21962://领取每日登陆奖励
				    break;
			    case 21966://领取7天签到奖励
				    break;

            } 
            mCmd.GetHandler().Response(mResult);

        }

      

    }

}
