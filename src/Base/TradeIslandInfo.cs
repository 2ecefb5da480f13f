/*
 * Holds a trade island's live state from server JSON and pairs it with that island's config.
 * Update reads favor exp and reports the matching favor level to TaskEventManager. It then walks
 * the config's order, resource and treasure lists by index, pairing each slot with the JSON entry
 * at the same index. Order entries are created once and kept, and they take new data only when
 * JSON has an entry for them. Resource and treasure entries are rebuilt on every update, with a
 * last-update timestamp that is 0 when JSON has none. All three kinds derive from
 * TradeIslandProInfo, so the slot UI can ask any of them for unlock favor and remaining cooldown
 * in the same way.
 */
using System.Collections.Generic;

namespace Base
{
    public class TradeIslandInfo
    {
        private List<TradeIslandOrderInfo> orderInfoList = new List<TradeIslandOrderInfo>();
        private List<TradeIslandResInfo> resInfoList = new List<TradeIslandResInfo>();
        private List<TreasureInfo> treasureInfoList = new List<TreasureInfo>();
        public TradeIslandInfo(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            Update(json);
        }

        public int ID { get; private set; }
        public int FavorExp { get; private set; }
        public void Update(JsonValue json)
        {
            FavorExp = json.Get("favorExp").GetInt();
            var config = FavorLevelManager.Instance.GetLeveConfig(FavorExp);
            // This fires on every Update, including the one made by the constructor, whether or
            // not the level changed.
            TaskEventManager.Instance.OnTradeIslandFavor(ID, config.Level);

            // The config must be a trade-type config, because only those have OrderList, ResList
            // and TreasureList filled.
            TradeIslandConfig tradeIslandConfig = TradeIslandManager.Instance.GetConfig(ID);
            JsonValue taskInfo = json.Get("taskInfo");
            for (int i = 0; i < tradeIslandConfig.OrderList.Count; i++)
            {
                // Order objects are created once and then reused. References already handed to
                // order slot controllers therefore keep pointing at live data.
                if (orderInfoList.Count <= i)
                {
                    orderInfoList.Add(new TradeIslandOrderInfo(i, tradeIslandConfig.OrderList[i]));
                }

                // When there is no JSON entry at this index, null is passed, and
                // TradeIslandOrderInfo.Update then keeps its previous Cost, Reward and refresh
                // time.
                orderInfoList[i].Update(taskInfo.GetLength() > i ? taskInfo.Get(i) : null);
            }

            // Resource entries are replaced with new objects. Any TradeIslandResInfo held from
            // before this call no longer receives updates.
            resInfoList.Clear();
            JsonValue resCdList = json.Get("resCdList");
            for (int i = 0; i < tradeIslandConfig.ResList.Count; i++)
            {
                // A missing entry becomes 0, the same value ClearCD sets. RemainingTime then works
                // out to CdTime minus the current time.
                resInfoList.Add(new TradeIslandResInfo(i, tradeIslandConfig.ResList[i], resCdList.GetLength() > i ? resCdList.Get(i).GetLong() : 0));
            }

            treasureInfoList.Clear();
            JsonValue treasureCdList = json.Get("treasureCdList");
            for (int i = 0; i < tradeIslandConfig.TreasureList.Count; i++)
            {
                treasureInfoList.Add(new TreasureInfo(i, tradeIslandConfig.TreasureList[i], treasureCdList.GetLength() > i ? treasureCdList.Get(i).GetLong() : 0));
            }
        }

        /// <summary>
        /// Only the local FavorExp changes here. Unlike Update, no favor-level event is sent.
        /// </summary>
        public void FavorAdd(int val = 1)
        {
            FavorExp += val;
        }

        /// <summary>
        /// An index at or past the end returns null instead of throwing. The same holds for the two
        /// getters below.
        /// </summary>
        public TradeIslandOrderInfo GetOrderInfo(int index)
        {
            if (orderInfoList.Count > index)
            {
                return orderInfoList[index];
            }

            return null;
        }

        public TradeIslandResInfo GetResInfo(int index)
        {
            if (resInfoList.Count > index)
            {
                return resInfoList[index];
            }

            return null;
        }

        public TreasureInfo GetTreasureInfo(int index)
        {
            if (treasureInfoList.Count > index)
            {
                return treasureInfoList[index];
            }

            return null;
        }
    }

    /// <summary>
    /// ID is the slot's index in its island list, not an item id.
    /// </summary>
    public abstract class TradeIslandProInfo
    {
        public int ID { get; protected set; }
        public abstract int UnlockFavor();
        public abstract long RemainingTime();
    }

    public class TradeIslandOrderInfo : TradeIslandProInfo
    {
        /// <summary>
        /// This is an absolute time at which the order is available again. Resources and treasures
        /// store a start time instead.
        /// </summary>
        private long refreshTime;
        public TradeIslandOrderInfo(int index, TradeIslandOrderConfig config)
        {
            ID = index;
            Config = config;
        }

        public TradeIslandOrderConfig Config { get; private set; }
        public RewardInfo Reward { get; private set; }
        public CostInfo Cost { get; private set; }

        public void Update(JsonValue json, long lastUpdateTime = 0)
        {
            // A null entry leaves the existing Cost, Reward and refreshTime unchanged.
            if (json == null)
            {
                return;
            }

            int coin = json.Get("coin").GetInt();
            int exp = json.Get("exp").GetInt();
            Cost = RuleInfo<CostInfo>.Create(json);
            // Reward is rebuilt from scratch on each update, with the coin item first and the exp
            // item after it.
            Reward = RuleInfo<RewardInfo>.Create(KnapsackItem.Create(101, coin));
            Reward.AddItem(KnapsackItem.Create(100003, exp));
            refreshTime = json.Get("refreshTime").GetLong();
        }

        public void ClearCD()
        {
            // With refreshTime at 0, RemainingTime is negative, so the slot is no longer shown as
            // cooling down.
            refreshTime = 0;
        }
        
        public override int UnlockFavor()
        {
            return Config.UnlockFavor;
        }

        public override long RemainingTime()
        {
            // A positive result means the order is still cooling down. For example, refreshTime
            // 1000 and current time 940 give 60.
            return refreshTime - GameManager.GetInstance().GetCurrentTime();
        }

        public void Delete(long time)
        {
            // Reward is emptied and a new end time is set, while Cost is left as it was.
            Reward = new RewardInfo();
            refreshTime = time;
        }
    }

    public class TradeIslandResInfo : TradeIslandProInfo
    {
        public TradeIslandResInfo(int index, TradeIslandResConfig config, long lastUpdateTime)
        {
            ID = index;
            Config = config;
            LastUpdateTime = lastUpdateTime;
        }

        public TradeIslandResConfig Config { get; private set; }
        public long LastUpdateTime { get; private set; }

        public void RefreshUpdateTime()
        {
            // Starts a new cooldown measured from the current time.
            LastUpdateTime = GameManager.GetInstance().GetCurrentTime();
        }

        public void ClearCD()
        {
            LastUpdateTime = 0;
        }
        
        public override int UnlockFavor()
        {
            return Config.UnlockFavor;
        }

        public override long RemainingTime()
        {
            // For example, CdTime 300, LastUpdateTime 1000 and current time 1100 give 200
            // remaining. A result of 0 or below means ready.
            return Config.CdTime + LastUpdateTime - GameManager.GetInstance().GetCurrentTime();
        }
    }

    public class TreasureInfo : TradeIslandProInfo
    {
        public TreasureInfo(int index, TreasureConfig config, long lastUpdateTime)
        {
            ID = index;
            Config = config;
            LastUpdateTime = lastUpdateTime;
        }

        public TreasureConfig Config { get; private set; }
        public long LastUpdateTime { get; private set; }

        public void RefreshUpdateTime()
        {
            LastUpdateTime = GameManager.GetInstance().GetCurrentTime();
        }

        public void ClearCD()
        {
            LastUpdateTime = 0;
        }

        public override int UnlockFavor()
        {
            return Config.UnlockFavor;
        }

        public override long RemainingTime()
        {
            // Same formula as for resources, but CdTime comes from the treasure's own config "cd"
            // value.
            return Config.CdTime + LastUpdateTime - GameManager.GetInstance().GetCurrentTime();
        }
    }
}
