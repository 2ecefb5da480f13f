/*
 * Loads gift definitions from the "GameConfigGift" JSON config into a table keyed by ID, and sends
 * gift-claim requests to the server. GiftManager registers itself as the static Instance in its
 * constructor. It fills the table when "Manager_Init" is broadcast, and on "Manager_Clear" it
 * empties the table and removes both listeners, so lookups return null until the init event has
 * fired. Each GiftConfig parses one entry of the config's "root" array.
 */
using System.Collections.Generic;

namespace Base
{
    public class GiftConfig
    {
        public int ID { get; private set; }
        public RewardInfo KnapReward { get; private set; }

        public GiftConfig()
        {
        }

        public void Load(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            KnapReward = new RewardInfo();
            // The "rewardInfo" field holds a string, so it is parsed a second time into an object
            // before RewardInfo reads it.
            KnapReward.InitInfo(JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString()));
        }

        /// <summary>
        /// 是否存在指定礼物的物品
        /// </summary>
        public bool Contains(int id)
        {
            // Turns true at the first reward item whose type equals id; an empty reward list gives
            // false.
            bool status = false;
            foreach (KnapsackItem item in KnapReward.GetItems())
            {
                if (item.GetItemType() == id)
                {
                    status = true;
                    break;
                }
            }
            return status;
        }
    }

    public class GiftManager : LMonoBehaviour
    {
        public static GiftManager Instance;
        private const string CONFIG_Gift_PATH =  "GameConfigGift";
        private Dictionary<int, GiftConfig> giftConfigDic = new Dictionary<int, GiftConfig>();

        public GiftManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        private void InitConfig()
        {
            JsonValue jsonData = BJUtility.LoadJsonConfig(CONFIG_Gift_PATH).Get("root");
            for (int i = 0; i < jsonData.GetLength(); i++)
            {
                GiftConfig config = new GiftConfig();
                config.Load(jsonData.Get(i));
                // Indexer assignment rather than Add, so a later entry with a repeated id replaces
                // the earlier one instead of throwing.
                giftConfigDic[config.ID] = config;
            }
        }

        public GiftConfig GetGiftConfigByID(int id)
        {
            GiftConfig config = null;
            // A missing id is logged and yields null, which callers must check.
            if (giftConfigDic.ContainsKey(id))
            {
                config = giftConfigDic[id];
            }
            else
            {
                BJDebug.LogCR(string.Format("GetGiftConfigByID Error:{0}", id));
            }
            return config;
        }


        /// <summary>
        /// 申请领取礼物
        /// </summary>
        public void GetRewardCommand(string giftId, RewardInfo info, SystemDelegate.NetDelegate onSuccess)
        {
            // Before calling onSuccess, the success handler adds the caller's RewardInfo to the
            // server reply under "rewardInfo", so onSuccess sees the reward the client passed in.
            // No failure handler is given.
            SocketNetCommand command = new SocketNetCommand(21801, delegate(JsonValue json)
            {
                json.Add("rewardInfo", info.ToJson());
                if (onSuccess != null)
                {
                    onSuccess(json);
                }
            }, null);

            // The request carries an array, here holding exactly one gift id.
            JsonValue giftIds = JsonValue.Array();
            giftIds.Add(giftId);
            command.AddField("giftIds", giftIds);
            SocketDelayManager.Instance.SendDelay(command, false);
        }

        private void Clear()
        {
            Instance = null;
            giftConfigDic.Clear();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }
    }
}
