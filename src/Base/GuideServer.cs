/*
 * Registers the single guide code 20011 and answers it with mResult unchanged. The response is
 * sent after the switch for any code.
 */
namespace Base
{
    public class GuideServer : ServerRequestHandler
    {
        public GuideServer(LSharpBehavior behavior)
        {
            BJDebug.LogCR("--- Init ServerRequestHandler: GuideServer"); 

            AddHandler(20011);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

       
            switch(mCode)
            {
                 case 20011://引导关键点
                    
				    break;
            }

            mCmd.GetHandler().Response(mResult);

        }

      

    }

}
