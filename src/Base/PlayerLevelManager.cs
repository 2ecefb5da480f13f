/*
 * Loads the player level table on Manager_Init and works out levels from experience.
 * GetCurrentLevel recomputes the level from the knapsack exp on every call, which includes each
 * read of currentLevel and each IsEnoughLevel. After the first call, any rise in level broadcasts
 * player_level_up, which this manager routes to LevelUpPanelController.Create; it also notifies
 * the task manager and updates the SDK account level. Manager_Clear empties the table and removes
 * all three listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Base
{
    public class PlayerLevelManager : LMonoBehaviour
    {
        private const String Config_Path = "GameConfigKingLevel";
        public static PlayerLevelManager Instance;
        private Dictionary<int, PlayerLevelConfig> playerLevelDic = new Dictionary<int, PlayerLevelConfig>();

        /// <summary>
        /// False until the first GetCurrentLevel call, which sets the baseline level without
        /// treating it as a level-up.
        /// </summary>
        private bool mHasInit = false;
        public int mCurrentLevel = 1;
        /// <summary>
        /// -1 until Init reads a row, then raised to the highest level in the table.
        /// </summary>
        public int MAX_LEVEL = -1;
        public PlayerLevelManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up", LevelUpPanelController.Create);

        }

        private void Init()
        {
            JsonValue jsonObject = BJUtility.LoadJsonConfig(Config_Path);
            JsonValue jsonArr = jsonObject.Get("root");
            for (int i = 0; i < jsonArr.GetLength(); i++)
            {
                PlayerLevelConfig cfg = new PlayerLevelConfig();
                cfg.Load(jsonArr.Get(i));
                playerLevelDic.Add(cfg.Level, cfg);
                MAX_LEVEL = Mathf.Max(MAX_LEVEL, cfg.Level);
            }
        }

        private void Clear()
        {
            Instance = null;
            playerLevelDic.Clear();

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);

            EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", LevelUpPanelController.Create);
        }

        public PlayerLevelConfig currentConfig
        {
            get
            {
                return GetPlayerLvConfigByLevel(currentLevel);
            }
        }

        public PlayerLevelConfig GetPlayerLvConfigByLevel(int level)
        {
            PlayerLevelConfig cfg = null;
            if (playerLevelDic.ContainsKey(level))
            {
                cfg = playerLevelDic[level];
            }
            else
            {
                // Unknown levels are logged and yield null; GetExpByLevel turns that null into 0.
                BJDebug.LogError(string.Format("GetLevelConfigByLevel Error Level{0}", level));
            }
            return cfg;
        }
        /// <summary>
        /// 返回玩家经验等级配置
        /// </summary>
        /// <value>The level config.</value>
        public PlayerLevelConfig GetPlayerLvConfigByExp(int exp)
        {
            return GetPlayerLvConfigByLevel(GetLevelByExp(exp));
        }
        /// <summary>
        /// 根据等级取玩家经验等级配置
        /// </summary>
        /// <returns>The exp by level.</returns>
        /// <param name="level">Level.</param>
        public int GetExpByLevel(int level)
        {
            PlayerLevelConfig cfg = GetPlayerLvConfigByLevel(level);
            if (cfg == null)
            {
                return 0;
            }
            return cfg.Exp;
        }
        /// <summary>
        /// 通过经验返回对应的等级
        /// </summary>
        /// <returns>The level by exp.</returns>
        /// <param name="exp">Exp.</param>
        public int GetLevelByExp(int exp)
        {
            // The result is the level of the last row, in enumeration order, whose Exp is at most
            // exp. With rows 1:0, 2:100 and 3:250, exp 180 gives 2. Exp below every row gives 1.
            int level = 1;
            foreach (PlayerLevelConfig cfg in playerLevelDic.Values)
            {
                if (exp >= cfg.Exp)
                {
                    level = cfg.Level;
                }
            }

            return level;
        }
        /// <summary>
        /// 当前玩家等级
        /// </summary>
        public int GetCurrentLevel()
        {
            int exp = KnapsackManager.Instance.GetExp();
            int preLevel = mCurrentLevel;

            // Once the max level is reached, the level is no longer recomputed.
            if (mCurrentLevel < MAX_LEVEL)
            {
                mCurrentLevel = GetLevelByExp(exp);
            }

            // Only the very first call, and only when exp is 0, sets the account to level 1.
            if (!mHasInit && exp == 0)
            {
                //新用户，修改账户信息
                MobileSDK.SetAccount(1);
            }

            // A rise on the first call only sets the baseline. Later rises broadcast the old and
            // new levels.
            if (mCurrentLevel > preLevel && mHasInit)
            {
                //升级
                EventNotificationCenter.GetInstance().Broadcast<int, int>("player_level_up", preLevel, mCurrentLevel);
                TaskEventManager.Instance.OnLevelUp(mCurrentLevel);

                //修改账户信息
                MobileSDK.SetAccount(mCurrentLevel);
            }

            mHasInit = true;
            
            return mCurrentLevel;
        }

        public int currentLevel
        {
            get
            {
                return GetCurrentLevel();
            }
        }

        public bool IsEnoughLevel(int level)
        {
            return level <= GetCurrentLevel();
        }

        public int GetNextBuildOpenLevel(int buildId)
        {
            // Starts from the count stored for mCurrentLevel without recomputing the level. It
            // returns the first higher level whose count for buildId is greater, or -1. With
            // counts 1, 1 and 2 at levels 3, 4 and 5 and a current level of 3, the result is 5.
            int preValue = GetPlayerLvConfigByLevel(mCurrentLevel).GetBuildLimitCountById(buildId);

            for(int i=mCurrentLevel + 1; i <= MAX_LEVEL; i++)
            {
                if(GetPlayerLvConfigByLevel(i).GetBuildLimitCountById(buildId) > preValue)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
