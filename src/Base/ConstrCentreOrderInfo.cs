/*
 * Holds one construction-centre order: its cost, reward, refresh time, environment gain, the
 * account id that can help and a times counter. Init reads these and ToJson writes them back under
 * the same keys.
 */
namespace Base
{
    /// <summary>
    /// 建设中心订单
    /// </summary>
    public class ConstrCentreOrderInfo
    {
        public int ID { get; private set; }

        public long RefreshTime { get; private set; }

        public CostInfo Cost { get; private set; }

        public RewardInfo Reward { get; private set; }
        /// <summary>
        /// 可以帮助的账户Id
        /// </summary>
        public int DstId { get; private set; }
        /// <summary>
        /// 订单需求是否为空
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this.Cost.GetItems().Count == 0;
            }
        }

        //环境值
        public int EnvValue { get; private set; }

        public long RemainingTime;

        public int Times;

        public ConstrCentreOrderInfo()
        {
            // Cost and Reward exist before Init so that Init can fill them in place.
            Cost = new CostInfo();
            Reward = new RewardInfo();
        }

        /// <summary>
        /// 初始化建设中心每次订单
        /// </summary>
        /// <param name="json">订单JSON</param>
        public void Init(JsonValue json)
        {
            // The id is taken only on the first Init, so later refreshes of the same object keep
            // it even if the JSON carries another.
            if (ID == 0)
            {
                ID = json.Get("id").GetInt();
            }
            RefreshTime = json.Get("refreshTime").GetLong();
            DstId = json.Get("dstId").GetInt();
            Cost.InitInfo(json.Get("costInfo"));
            Reward.InitInfo(json.Get("rewardInfo"));
            EnvValue = json.Get("addEnv").GetInt();
            Times = json.Get("times").GetInt();
        }

        public JsonValue ToJson()
        {
            // RemainingTime is not written, so it does not survive a round trip through ToJson and
            // Init.
            JsonValue json = new JsonValue();
            json.Add("id", ID);
            json.Add("refreshTime", RefreshTime);
            json.Add("dstId", DstId);
            json.Add("costInfo", Cost.ToJson());
            json.Add("rewardInfo", Reward.ToJson());
            json.Add("addEnv", EnvValue);
            json.Add("times", Times);
            return json;
        }
    }
}
