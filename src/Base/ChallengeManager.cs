/*
 * Loads the challenge configs when the Manager_Init event fires. It then answers lookups by
 * challenge id for the help count, the star for an elapsed time and the time limit for a star.
 * Manager_Clear drops the static Instance and unsubscribes both handlers, so Instance is set only
 * from construction until that event.
 */
using System.Collections.Generic;
using UnityEngine;
using Base;

namespace Base
{
    /// <summary>
    /// 挑战管理类
    /// </summary>
    public class ChallengeManager : LMonoBehaviour
    {
        private const string CONFIG_CHALLENGE_PATH = "GameConfigChallenge";

        public static ChallengeManager Instance;

        private Dictionary<int, ChallengeConfig> challengeDic = new Dictionary<int, ChallengeConfig>();
        public int MaxTimes { get; private set; }

        public ChallengeManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;


            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);


        }

        private void InitConfig()
        {
            JsonValue config = BJUtility.LoadJsonConfig(CONFIG_CHALLENGE_PATH).Get("root");

            //存储
            for (int i = 0; i < config.GetLength(); i++)
            {
                ChallengeConfig cfg = new ChallengeConfig();
                cfg.Load(config.Get(i));

                // Entries are keyed by config id. A repeated id replaces the earlier entry, so
                // MaxTimes counts distinct ids.
                challengeDic[cfg.ID] = cfg;
            }

            MaxTimes = challengeDic.Count;
        }

        public int GetHelpTimesByID(int id)
        {
            ChallengeConfig cfg = null;
            if (challengeDic.ContainsKey(id))
            {
                cfg = challengeDic[id];
            }
            else
            {
                // An unknown id is logged and yields 0 instead of throwing. GetStar and
                // GetLongTime follow the same pattern.
                BJDebug.LogCR("GetHelpTimesByID Error ID:" + id);
            }

            return cfg != null ? cfg.HelpTimes : 0;
        }

        public int GetStar(int id, long offsetTime)
        {
            ChallengeConfig cfg = null;
            if (challengeDic.ContainsKey(id))
            {
                cfg = challengeDic[id];
            }
            else
            {
                BJDebug.LogCR("GetStar Error ID:" + id);
            }

            return cfg != null ? cfg.GetStar(offsetTime) : 0;
        }

        public long GetLongTime(int id, int star)
        {
            ChallengeConfig cfg = null;
            if (challengeDic.ContainsKey(id))
            {
                cfg = challengeDic[id];
            }
            else
            {
                BJDebug.LogCR("GetConfig Error ID:" + id);
            }

            return cfg != null ? cfg.GetLongTime(star) : 0;
        }

        private void Clear()
        {
            // The loaded configs stay in challengeDic; only the static reference and the listeners
            // are removed.
            Instance = null;

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }
    }
}
