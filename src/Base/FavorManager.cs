/*
 * Converts a total favor experience value into a favor level. FavorLevelManager loads a
 * level-to-threshold table when the Manager_Init event fires, and clears it on Manager_Clear.
 * GetLeveConfig returns a FavorLevelConfig holding the level, the experience above that level's
 * threshold, and the next level's threshold.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class FavorLevelConfig
    {
        public int Level { get; private set; }
        public int CurExp { get; private set; }
        public int NextExp { get; private set; }

        public FavorLevelConfig(int lv, int cur, int next)
        {
            Level = lv;
            CurExp = cur;
            NextExp = next;
        }
    }

    public class FavorLevelManager : LMonoBehaviour
    {
        public static FavorLevelManager Instance;
        private const string CONFIG_PATH = "GameConfigFavorLevel";

        private Dictionary<int, int> levelToExp = new Dictionary<int, int>();

        public int MaxLevel;

        public FavorLevelManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        private void InitConfig()
        {
            JsonValue json = BJUtility.LoadJsonConfig(CONFIG_PATH).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                int lv = json.Get(i).Get("level").GetInt();
                int exp = json.Get(i).Get("exp").GetInt();
                levelToExp.Add(lv, exp);
                // MaxLevel ends as the level of the last row, so the config is expected in
                // ascending level order.
                MaxLevel = lv;
            }
        }

        private void Clear()
        {
            Instance = null;
            levelToExp.Clear();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        /// <summary>
        /// Walks the levels in enumeration order and stops at the first threshold above trueExp,
        /// then reports the level before it. Example with table 1:0, 2:100, 3:300 and trueExp 150:
        /// level 3 is the first whose threshold exceeds 150, giving Level 2, CurExp 150-100=50,
        /// NextExp 300. NextExp is an absolute threshold, not the amount still needed.
        /// </summary>
        public FavorLevelConfig GetLeveConfig(int trueExp)
        {
            foreach (int lv in levelToExp.Keys)
            {
                if (trueExp < levelToExp[lv])
                {
                    return new FavorLevelConfig(lv - 1, trueExp - levelToExp[lv - 1], levelToExp[lv]);
                }
            }
            // Reached when trueExp is at or above every threshold; CurExp is measured from the
            // MaxLevel-1 threshold.
            return new FavorLevelConfig(MaxLevel, trueExp - levelToExp[MaxLevel-1], levelToExp[MaxLevel]);
        }
    }
}
