/*
 * Lazily created singleton that sends a server command to pay, with a diamond amount, for an
 * action named by a DiamondFinishType and an id.
 */
namespace Base
{
    public class GlobalEventHandler : LMonoBehaviour
    {
        private static GlobalEventHandler mInstance;

        public static GlobalEventHandler Instance
        {
            get
            {
                // Created on first access and reused afterwards.
                if (mInstance == null)
                {
                    mInstance = new GlobalEventHandler();
                }
                return mInstance;
            }
        }
        /// <summary>
        /// 当前钻石购买（目前主要用在解锁，通用类型）
        /// 端-》服只完成扣费，事件完成由之前已有流程调用
        /// </summary>
        public void FinishByDiamond(DiamondFinishType diamondFinishType, int id, int diamondNum, SystemDelegate.NetDelegate successCallBack = null, SystemDelegate.NetDelegate failCallBack = null)
        {
            SocketNetCommand comannd = new SocketNetCommand(20005, successCallBack, failCallBack);
            comannd.AddField("type", (int)diamondFinishType);
            comannd.AddField("id", id);
            // The cost goes out as a one-element array holding a single item stack of type 102
            // with count diamondNum, alongside the client's current time.
            KnapsackItem item = KnapsackItem.Create(102, diamondNum);
            JsonValue costInfoList = JsonValue.Array();
            costInfoList.Add(item.ToJson());
            comannd.AddField("costInfo", costInfoList);
            comannd.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
            SocketDelayManager.Instance.SendDelay(comannd, false);
        }
    }
}
