/*
 * Registers three exchange codes whose switch cases add nothing. Every request, matched or not,
 * gets back mResult as Init left it, sent once after the switch.
 */
using UnityEngine;

namespace Base
{
    public class ExchangeServer : ServerRequestHandler
    {
        public ExchangeServer(LSharpBehavior behavior)
        {
			BJDebug.LogCR("--- Init ServerRequestHandler: ExchangeServer");

            AddHandler(21091);
            AddHandler(21093);
            AddHandler(21095);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

            switch (mCode)
            {
                case 21091://查看
                    break;
                case 21093://兑换
                    break;
                case 21095://许愿
                    break;
            }

            mCmd.GetHandler().Response(mResult);
        }
    }
}
