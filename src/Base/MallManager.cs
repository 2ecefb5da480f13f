/*
 * Holds mall items read from "GameConfigMall" and keyed by mall id. MallManager filters items by
 * type, alive flag and sale window. It keeps purchase counts per mall id, built from the server's
 * product-id records and from local buys, and zeroes counts on "across_day" for items whose Limit
 * is 2. Buy requests send the product id, and the response applies rewards, costs and building
 * collect updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


namespace Base
{
    /// <summary>
    /// 商城配置
    /// </summary>
    public class MallConfig
    {
        public MallConfig()
        {
        }

        /// <summary>
        /// Type, State and Limit are fixed at 1, 3 and 2 whatever the JSON holds. So only type 1
        /// matches GetMallConfigByType, and every item's count resets daily.
        /// </summary>
        public void Load(JsonValue json)
        {
            this.ID = json["id"].GetInt();
            this.ProductId = json["productId"].GetInt();
            this.Order = json["order"].GetInt();
            this.Diamond = json["diamond"].GetInt();
            this.IsAlive = json["isAlive"].GetInt();
            this.BuyLimit = json["buyLimit"].GetInt();
            this.Discount = json["discount"].GetFloat();
            this.SaleStartTime = json["saleStartTime"].GetLong();
            this.SaleEndTime = json["saleEndTime"].GetLong();
            this.DiscountStartTime = json["discountStartTime"].GetLong();
            this.DiscountEndTime = json["discountEndTime"].GetLong();
            this.Type = 1;
            this.State = 3;
            this.Limit = 2;
        }

        #region  属性

        public int ID { get; private set; }
        public int ProductId { get; private set; }
        public int IsAlive { get; private set; }
        public int Order { get; private set; }
        public int Type { get; private set; }
        public int Diamond { get; private set; }
        public int BuyLimit { get; private set; }
        public float Discount { get; private set; }
        public long SaleStartTime { get; private set; }
        public long SaleEndTime { get; private set; }
        public long DiscountStartTime { get; private set; }
        public long DiscountEndTime { get; private set; }
        public int State { get; private set; }
        public int Limit { get; private set; }


        /// <summary>
        /// Half-open window [start, end): a time equal to SaleEndTime is not on sale, and start and
        /// end both 0 never match.
        /// </summary>
        public bool IsSale
        {
            get
            {
                long time = GameManager.GetInstance().GetCurrentTime();
                return time >= this.SaleStartTime && time < this.SaleEndTime;
            }
        }

        /// <summary>
        /// A zero bound leaves that side open. Example: start 0 and end 100 at time 150 is out of
        /// date; start 0 and end 0 never is.
        /// </summary>
        public bool OutOfDate
        {
            get
            {
                long time = GameManager.GetInstance().GetCurrentTime();
                return ((this.SaleEndTime > 0) && (time > this.SaleEndTime)) || ((this.SaleStartTime > 0) && (time < this.SaleStartTime));
            }
        }

        public bool IsALive
        {
            get
            {
                return this.IsAlive > 0;
            }
        }

        /// <summary>
        /// Whole days between start and end, truncated toward zero.
        /// </summary>
        public int SaleDay
        {
            get
            {
                System.DateTime startTime = Timer.ConvertIntDateTime(this.SaleStartTime);
                System.DateTime endTime = Timer.ConvertIntDateTime(this.SaleEndTime);
                return (int)endTime.Subtract(startTime).TotalDays;
            }
        }

        /// <summary>
        /// Same half-open check as IsSale, applied to the discount window.
        /// </summary>
        public bool IsDiscount
        {
            get
            {
                long time = GameManager.GetInstance().GetCurrentTime();
                return ((time >= this.DiscountStartTime) && (time < this.DiscountEndTime));
            }
        }

        #endregion

        /// <summary>
        /// Only "playerLevel" yields a value; any other key gives 0.
        /// </summary>
        int GetValues(string key)
        {
            int value = 0;      //值


            if (key == "playerLevel")
            {
                value = PlayerLevelManager.Instance.currentLevel;
            }

            return value;
        }
    }

    /// <summary>
    /// 商城管理类
    /// </summary>
    public class MallManager : LMonoBehaviour
    {
        const string CONFIG_MALL_PATH = "GameConfigMall";

        public static MallManager Instance;

        //购买记录 按照id
        Dictionary<int, int> limitDic = new Dictionary<int, int>();

        //初始化
        Dictionary<int, MallConfig> mallConfigDic = new Dictionary<int, MallConfig>();

        /// <summary>
        /// Invoked after the daily counts are reset.
        /// </summary>
        public EventNotificationCenter.Callback dayUpdateEvent;

        public MallManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().AddListener("across_day", DayUpdate);
			EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        /// <summary>
        /// A duplicate id makes Dictionary.Add throw.
        /// </summary>
        void InitConfig()
        {
            JsonValue json = BJUtility.LoadJsonConfig(CONFIG_MALL_PATH)["root"];
            
            for (int i = 0, max = json.GetLength(); i < max; i++)
            {
                var node = json.Get(i);

                var data = new MallConfig();

                data.Load(node);

                mallConfigDic.Add(data.ID, data);
            }
        }

        /// <summary>
        /// Unknown ids are logged and return null.
        /// </summary>
        public MallConfig GetMallConfigByID(int id)
        {
            MallConfig config = null;

            if (mallConfigDic.ContainsKey(id))
            {
                config = mallConfigDic[id];
            }
            else
            {
                BJDebug.LogCR(string.Format("GetMallConfigByID Error:{0}", id));
            }

            return config;
        }

        /// <summary>
        /// With sort set, the items are ordered by Order, highest first, because the comparer
        /// compares arg2 against arg1.
        /// </summary>
        public MallConfig[] GetMallConfigByType(int type, bool sort)
        {
            MallConfig[] array = GetMallConfigByType(type).ToArray();

            if (sort)
                Array.Sort(array, ComparerToOrder);

            return array;
        }

        /// <summary>
        /// Lazy iterator: the alive and sale-window checks run at enumeration time, against the
        /// current time.
        /// </summary>
        public IEnumerable<MallConfig> GetMallConfigByType(int type)
        {
            MallConfig config;

            foreach (KeyValuePair<int, MallConfig> pair in mallConfigDic)
            {
                config = pair.Value;
                if (config.Type == type && config.IsALive && !config.OutOfDate) yield return config;
            }
        }

        int ComparerToOrder(MallConfig arg1, MallConfig arg2)
        {
            return arg2.Order.CompareTo(arg1.Order);
        }

        #region 玩家数据
        /// <summary>
        /// Lifetime and daily records go into the same dictionary, so a mall id present in both
        /// makes the second Add throw.
        /// </summary>
        void LoadNetInfo(JsonValue json)
        {
            AddLimitInfo(json["mallInfo"]["limitBuy"]);
            AddLimitInfo(json["mallInfo"]["dayLimitBuy"]["limitInfo"]);
        }

        void AddLimitInfo(JsonValue limitJson)
        {
            // A missing or JSON-null list is logged and skipped.
            if (limitJson == null || limitJson.IsNull())
            {
                BJDebug.LogWarning("error:limitJson is NULL");
                return;
            }

            for (int i = 0, max = limitJson.GetLength(); i < max; i++)
            {
                int times = limitJson[i]["num"].GetInt();
                int id = limitJson[i]["id"].GetInt();

                // The server gives product ids, which are mapped back to mall ids here. Find
                // returns null when no config has that product, and that record is skipped.
                MallConfig mallConfig = mallConfigDic.Values.ToList().Find(m => m.ProductId == id);
                if (mallConfig == null)
                    continue;
                id = mallConfig.ID;

                limitDic.Add(id, times);
            }
        }

        /// <summary>
        /// A BuyLimit of 0 means unlimited. Example: limit 3 allows a buy after 2 purchases but not
        /// after 3.
        /// </summary>
        public bool BuyAllow(MallConfig config)
        {
            return (config.BuyLimit == 0) || GetTimesByID(config.ID) < config.BuyLimit;
        }

        public int GetTimesByID(int id)
        {
            int value = 0;

            if (limitDic.ContainsKey(id))
                value = limitDic[id];

            return value;
        }

        /// <summary>
        /// Ids are collected first because assigning dictionary values while enumerating its keys
        /// invalidates the enumerator. Counts are set to 0 rather than removed.
        /// </summary>
        void DayUpdate()
        {
            MallConfig mallConfig;

            List<int> removeList = new List<int>();
            foreach (int id in limitDic.Keys)
            {
                mallConfig = GetMallConfigByID(id);

                if (mallConfig != null)
                {
                    if (mallConfig.Limit == 2)
                        removeList.Add(id);
                }
            }

            for (int i = 0; i < removeList.Count; i++)
            {
                if (limitDic.ContainsKey(removeList[i]))
                    limitDic[removeList[i]] = 0;
            }

            if (dayUpdateEvent != null)
                dayUpdateEvent();
        }

        void ClearPlayerInfo()
        {
            limitDic.Clear();
        }
        #endregion

        /// <summary>
        /// The server gets the product id; an unknown mall id makes the dictionary indexer throw.
        /// </summary>
        public void SendMallCommand(int mallID, int count, SystemDelegate.VoidDelegate onComplete)
        {
            SocketNetCommand cmd = new SocketNetCommand((short)NetProtocol.ON_MALL_BUY, (SystemDelegate.NetDelegate)delegate(JsonValue json)
            { 
                BuySuccess(mallID, count, json);
                if (onComplete!=null)
                    onComplete();
            }, BuyFail);
            cmd.AddField("id", mallConfigDic[mallID].ProductId);
            cmd.AddField("count", count);
            SocketManager.GetInstance().Send(cmd);
        }

        /// <summary>
        /// Order: show rewards, deduct cost, apply each updateInfo {type, num} to the building
        /// collect data, then add the bought count to this mall id's record.
        /// </summary>
        void BuySuccess(int mallID, int count, JsonValue json)
        {
            RewardListController.Create(RuleInfo<RewardInfo>.Create(json), RewardTitleType.Box);
            RewardManager.Instance.ProcessCurrency(null, RuleInfo<CostInfo>.Create(json));

            JsonValue up_data = json["updateInfo"];

            if (up_data != null && up_data.GetLength() > 0)
            {
                for (int i = 0, max = up_data.GetLength(); i < max; i++) 
                {
                    int key = up_data[i]["type"].GetInt();
                    int number = up_data[i]["num"].GetInt();
                    BuildingManager.Instance.ChangeCollectDict(key, number);
                }
            }
            //记录购买次数
            if (limitDic.ContainsKey(mallID))
            {
                limitDic[mallID] += count;
            }
            else
            {
                limitDic.Add(mallID, count);
            }
        }

		void BuyFail(JsonValue json)
		{

		}

		/// <summary>
		/// Clears purchase counts and unhooks listeners; loaded config stays in the dictionary.
		/// </summary>
		void Clear()
		{
			Instance = null;

			ClearPlayerInfo();
			EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
			EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
			EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
			EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
			EventNotificationCenter.GetInstance().RemoveListener("across_day", DayUpdate);
		}
    }
}
