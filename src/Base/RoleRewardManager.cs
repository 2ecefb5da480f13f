/*
 * Loads the role level reward table when the "Manager_Init" notification fires, then serves a
 * RewardInfo per role id and level. Rows sharing a role id and level are merged into one
 * RewardInfo. "Manager_Clear" empties the table, drops the static Instance and unregisters both
 * listeners.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class RoleRewardManager : LMonoBehaviour
    {
        private const string CONFIG_PATH = "GameConfigRoleReward";

        private Dictionary<int, RewardInfo> rewardDic = new Dictionary<int, RewardInfo>();
        public static RoleRewardManager Instance { get; private set; }

        public RoleRewardManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        private void Init()
        {
            var json = BJUtility.LoadJsonConfig(CONFIG_PATH).Get("root");

            int roleId;
            int level;
            int amount = 0;
            int type;
            int key;
            for (int i = 0; i < json.GetLength(); i++)
            {
                roleId = json.Get(i).Get("roleId").GetInt();
                level = json.Get(i).Get("level").GetInt();
                type = json.Get(i).Get("type").GetInt();
                amount = json.Get(i).Get("num").GetInt();

                key = GetKey(roleId, level);
                // Repeat rows for the same key append their item to the existing reward instead of
                // replacing it.
                if(rewardDic.ContainsKey(key))
                {
                    rewardDic[key].AddItem(KnapsackItem.Create(type, amount));
                }
                else
                {
                    rewardDic.Add(key, RuleInfo<RewardInfo>.Create(KnapsackItem.Create(type, amount)));
                }
            }
        }

        private void Clear()
        {
            Instance = null;
            rewardDic.Clear();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        public RewardInfo GetRewardInfo(int role, int level)
        {
            int key = GetKey(role, level);
            if(rewardDic.ContainsKey(key))
            {
                return rewardDic[key];
            }
            // A missing key yields a new empty RewardInfo, so callers can loop over its items
            // without a null check.
            return new RewardInfo();
        }

        private int GetKey(int roleId, int level)
        {
            // Level fills the last decimal digit: role 3 at level 2 gives key 32.
            return roleId * 10 + level;
        }
    }
}
