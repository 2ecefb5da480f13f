/*
 * Tracks usage counters that refill over time. EnergyTimes works out its current count when asked,
 * from the stored count, the time of the next refill and the held items of its resource type.
 * Reduce spends a held item before a stored count. TimesManager builds the explore counter from
 * fetch_player_info using the ExploreTimes and ExploreSpeed config values, and hands counters out
 * by type. It drops all counters when player info or the managers are cleared.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Base
{
    /// <summary>
    /// 玩家时间限制数据
    /// </summary>
    public class EnergyTimes
    {
        /// <summary>
        /// Stored count not including held items; CurTimes advances it as refill times pass.
        /// </summary>
        int lastTimes;

        public EnergyTimes(int resId, int max, long lastUpdateTime, int lastTimes, long refreshCostTime)
        {
            ResId = resId;
            Max = max;
            this.lastTimes = lastTimes;
            RefreshCostTime = refreshCostTime;
            // The server's last recovery time plus one interval gives the first pending refill.
            NextUpdateTime = lastUpdateTime + RefreshCostTime;
        }

        public int ResId { get; private set; }

        public int Max { get; private set; }

        public long NextUpdateTime { get; private set; }

        public long RefreshCostTime { get; private set; }

        // 当前次数
        public int CurTimes()
        {
            // Held energy items count toward the total, and refill stops once the total reaches
            // Max.
            var possessNum = KnapsackManager.Instance.GetItemNum(ResId);
            // Example: Max 5, one held item, stored count 2, interval 600, next refill at 1000 and
            // current time 2300. Refills at 1000 and 1600 raise the stored count to 4 and move the
            // next refill to 2200. The total then reaches 5, so the loop stops and 5 is returned.
            if (lastTimes < Max - possessNum)
            {
                while (NextUpdateTime <= GameManager.GetInstance().GetCurrentTime())
                {
                    lastTimes++;
                    NextUpdateTime += RefreshCostTime;
                    if (lastTimes + possessNum >= Max)
                        break;
                }
            }
            return lastTimes + possessNum;
        }

        public void Reduce()
        {
            // While the counter is full, the loop in CurTimes does not advance NextUpdateTime, so
            // it may lie far in the past. Restarting it from now keeps time spent full from
            // turning into instant refills.
            if (CurTimes() == Max)
            {
                NextUpdateTime = GameManager.GetInstance().GetCurrentTime() + RefreshCostTime;
            }

            // Held items are spent before stored counts.
            if (KnapsackManager.Instance.GetItemNum(ResId) > 0)
            {
                KnapsackManager.Instance.Cost(ResId, 1);
            }
            else
            {
                lastTimes--;
            }
        }

        public bool IsMax()
        {
            return CurTimes() >= Max;
        }
    }

    public class TimesManager : LMonoBehaviour
    {
        public static TimesManager Instance;

        Dictionary<EnergyTimesType, EnergyTimes> energyTimesDic = new Dictionary<EnergyTimesType, EnergyTimes>();

        public TimesManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        void Clear()
        {
            Instance = null;
            energyTimesDic.Clear();
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        void LoadNetInfo(JsonValue json)
        {
            int max = GameConfigValuesManager.Instance.GetIntValue("ExploreTimes");
            long cost = GameConfigValuesManager.Instance.GetValue("ExploreSpeed").GetLong();

            var exploreInfo = json.Get("exploreInfo");
            int times = exploreInfo.Get("remainExploreTimes").GetInt();
            long lastUpdateTime = exploreInfo.Get("lastRecoverExploreTime").GetLong();

            // Held items of type 100007 count toward this counter.
            EnergyTimes energyTimes = new EnergyTimes(100007, max, lastUpdateTime, times, cost);
            // Dictionary.Add throws on a key already present, so the counters must be cleared
            // through player_info_clear or Manager_Clear before player info is fetched again.
            energyTimesDic.Add(EnergyTimesType.Explore, energyTimes);
        }

        void ClearPlayerInfo()
        {
            energyTimesDic.Clear();
        }

        public EnergyTimes GetEnergyTimes(EnergyTimesType type)
        {
            // Returns null for a type not loaded yet.
            if (!energyTimesDic.ContainsKey(type))
            {
                return null;
            }
            return energyTimesDic[type];
        }
    }
}
