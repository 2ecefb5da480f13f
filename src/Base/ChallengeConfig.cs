/*
 * Holds one challenge's help count and its time-to-star table, parsed from a JSON string stored
 * inside the config entry.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// 挑战配置
    /// </summary>
    public class ChallengeConfig
    {
        public int ID { get; private set; }
        public int HelpTimes { get; private set; }
        /// <summary>
        /// Keys are sorted by ascending limit time, which GetStar and GetLongTime rely on to pick
        /// the smallest matching limit. A repeated limitTime makes Add throw.
        /// </summary>
        public SortedDictionary<long, int> limitTimeDic = new SortedDictionary<long, int>(); //key-限制时间,秒  value-评价星级
        public void Load(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            HelpTimes = json.Get("requireHelpTime").GetInt();
            JsonValue starLevel = JsonUtility.ToObjectFromJS(json.Get("starLevelCondition").GetString());

            for (int i = 0, max = starLevel.GetLength(); i < max; i++)
            {
                limitTimeDic.Add(starLevel.Get(i).Get("limitTime").GetLong(), starLevel.Get(i).Get("star").GetInt());
            }
        }

        /// <summary>
        /// Returns the star of the first limit at or above offsetTime. For example, limits {60:3,
        /// 120:2, 180:1} give 2 for 90, 3 for 60 and 0 for 200.
        /// </summary>
        public int GetStar(long offsetTime)
        {
            int star = 0;
            foreach (long time in limitTimeDic.Keys)
            {
                if (offsetTime <= time)
                {
                    star = limitTimeDic[time];
                    break;
                }
            }
            return star;
        }

        public long GetLongTime(int star)
        {
            foreach (long time in limitTimeDic.Keys)
            {
                if (limitTimeDic[time] == star)
                {
                    return time;
                }
            }
            return 0;
        }
    }
}
