
/*
 * Parses one buy-order entry from a server JSON object into read-only order fields plus the
 * inherited player fields GpId, Name, Icon and Level. Status stays a public writable field so rows
 * can mark an order Sold after a successful fill.
 */
namespace Base
{
    public class BusinessItemInfo : BasePlayerInfo
    {
        public int ResID{get;private set;}
        public int Num { get; private set; }
        public int Price { get; private set; }
        public long Time { get; private set; }
        public string OrderID { get; private set; }

        public GoodsStatus Status;

        public BusinessItemInfo(JsonValue json)
        {
            ResID = json.Get("rewardType").GetInt();
            Num = json.Get("num").GetInt();
            Price = json.Get("allPrice").GetInt();
            Time = json.Get("expiredTime").GetLong();
            OrderID = json.Get("orderId").GetString();

            GpId = json.Get("gpId").GetString();
            Status = (GoodsStatus)json.Get("status").GetInt();

            Name = json.Get("name").GetString();
            Icon = json.Get("icon").GetString();
            Level = json.Get("level").GetInt();
        }
    }
}
