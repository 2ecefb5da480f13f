/*
 * Registers one medal shop exchange code whose case adds nothing. mResult is sent back unchanged
 * after the switch.
 */
namespace Base
{
    public class MedalShopServer : ServerRequestHandler
    {
        public MedalShopServer(LSharpBehavior behavior)
        {
            BJDebug.LogCR("--- Init ServerRequestHandler: MedalShopServer"); 

            AddHandler(21459);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

       
            switch(mCode)
            {
                 case 21459://兑换商店物品
				    break;
            }

            mCmd.GetHandler().Response(mResult);
        }

    }

}
