/*
 * Keeps the experience-reward rows loaded on Manager_Init and answers which of them lie ahead
 * within the player's current level. GetCurRewardList compares each row's exp threshold with the
 * given exp and with the exp that PlayerLevelManager reports for the next level. Manager_Clear
 * empties the rows and unregisters both listeners.
 */
using System;
using System.Collections.Generic;

namespace Base
{
    public class PlayerExpRewardManager : LMonoBehaviour
    {
        private const String Config_Path = "GameConfigExpReward";
        public static PlayerExpRewardManager Instance;

        private Dictionary<int, PlayerExpConfig> playerExpConfigDic = new Dictionary<int, PlayerExpConfig>();

        public PlayerExpRewardManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        private void Init()
        {
            JsonValue jsonObject = BJUtility.LoadJsonConfig(Config_Path);
            JsonValue jsonArr = jsonObject.Get("root");
            for (int i = 0; i < jsonArr.GetLength(); i++)
            {
                PlayerExpConfig cfg = new PlayerExpConfig();
                cfg.Load(jsonArr.Get(i));
                playerExpConfigDic.Add(cfg.Id, cfg);
            }
        }

        public List<PlayerExpConfig> GetCurRewardList(int exp)
        {
            List<PlayerExpConfig> rewardList = new List<PlayerExpConfig>();
            // Reading currentLevel runs PlayerLevelManager.GetCurrentLevel, which recomputes the
            // level and can broadcast a level-up.
            int curLevel = PlayerLevelManager.Instance.currentLevel;
            int playerExp = exp;
            if (curLevel == PlayerLevelManager.Instance.MAX_LEVEL)
            {
                //最高等级
                return rewardList;
            }
            // A row is kept when exp < row.Exp <= the next level's exp. For exp 150 with the next
            // level at 300, rows at 200 and 300 qualify and a row at 150 does not. The order
            // follows the dictionary's enumeration.
            int upExp = PlayerLevelManager.Instance.GetExpByLevel((++curLevel));
            foreach (PlayerExpConfig cfg in playerExpConfigDic.Values)
            {
                if (playerExp < cfg.Exp && cfg.Exp <= upExp)
                {
                    rewardList.Add(cfg);
                }
            }
            return rewardList;
        }

        private void Clear()
        {
            Instance = null;
            playerExpConfigDic.Clear();

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }
    }
}
