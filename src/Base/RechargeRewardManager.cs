/*
 * Tracks the player's total recharge amount and which recharge milestone rewards were claimed, and
 * decides when to show the first recharge panel. Notification events drive all of it: Manager_Init
 * loads the milestone configs and fetch_player_info loads the total and the claimed ids.
 * player_info_clear and Manager_Clear reset state, and ui_init_over starts the first recharge
 * check. Below the FirstRechargeHitLv level the check waits on level-up events. At or above that
 * level, if the total is below the last milestone in FirstRechargeList, a coroutine waits for
 * other panels to close and then opens the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Base
{
    public class RechargeRewardManager : LMonoBehaviour
    {
        private const string Config_Path = "GameConfigRechargeReward";

        public static RechargeRewardManager Instance;

        public int RechargeTotalMoney { get; private set; }

        public List<int> FirstRechargeList = new List<int>();

        private Dictionary<int, RechargeRewardConfig> rewardConfigDic = new Dictionary<int, RechargeRewardConfig>();
        private List<int> gotList = new List<int>();

        private bool addLevelUpListener;
        /// <summary>
        /// The flag is static, so it outlives any single manager instance. It is set before the
        /// delayed open starts, so a second check cannot start another coroutine, and it is reset
        /// only when a guide is running.
        /// </summary>
        private static bool isFirstRechargePanelShow;

        public RechargeRewardManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().AddListener("ui_init_over", CheckFirstRecahrgePanel);
        }

        public void LoadNetInfo(JsonValue profileJson)
        {
            // The profile must hold mallInfo with rechargeTotalMoney and a rechargeReward array of
            // claimed ids; the claimed list is replaced, not merged.
            RechargeTotalMoney = profileJson.Get("mallInfo").Get("rechargeTotalMoney").GetInt();

            gotList.Clear();
            JsonValue jsonArr = profileJson.Get("mallInfo").Get("rechargeReward");
            for (int i = 0; i < jsonArr.GetLength(); i++)
            {
                gotList.Add(jsonArr.Get(i).GetInt());
            }

            JsonUtility.CopyJsonToIntList(GameConfigValuesManager.Instance.GetValue("FirstRechargeList"), FirstRechargeList);
        }

        private void ClearPlayerInfo()
        {
            gotList.Clear();
            RemoveLevelUpListener();
        }

        private void Init()
        {
            JsonValue json = BJUtility.LoadJsonConfig(Config_Path);
            JsonValue root = json.Get("root");
            for (int i = 0; i < root.GetLength(); i++)
            {
                RechargeRewardConfig config = new RechargeRewardConfig(root.Get(i));
                // Dictionary.Add throws on a duplicate id, so each config id must be unique.
                rewardConfigDic.Add(config.ID, config);
            }
        }

        private void Clear()
        {
            Instance = null;
            ClearPlayerInfo();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().RemoveListener("ui_init_over", CheckFirstRecahrgePanel);
        }

        private void CheckFirstRecahrgePanel()
        {
            if (isFirstRechargePanelShow) return;

            int v = GameConfigValuesManager.Instance.GetIntValue("FirstRechargeHitLv");
            // Below the threshold level the check subscribes to level-up only once, guarded by
            // addLevelUpListener, and runs again on each level-up.
            if (v > PlayerLevelManager.Instance.currentLevel)
            {
                if (!addLevelUpListener)
                {
                    addLevelUpListener = true;
                    EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up", OnLevelUp);
                }
            }
            else
            {
                // FirstRechargeList must not be empty, since Last() throws on an empty list, and
                // its last id must be a loaded config. Example: a last milestone of 100 and a
                // total of 100 means no panel.
                float price = GetConfig(FirstRechargeList.Last()).RechargeMoney;
                if (Instance.RechargeTotalMoney >= price) return;

                isFirstRechargePanelShow = true;
                StartCoroutine(_DelayOpenFirstRechargePanel());
            }
        }

        private void OnLevelUp(int pre, int cur)
        {
            CheckFirstRecahrgePanel();
        }

        private void RemoveLevelUpListener()
        {
            if (addLevelUpListener)
            {
                EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", OnLevelUp);
            }
            addLevelUpListener = false;
        }

        private IEnumerator _DelayOpenFirstRechargePanel()
        {
            yield return new UnityEngine.WaitForSeconds(1f);
            // Waits for the cloud animation to finish if one is running, otherwise for any
            // level-up panel, then for any notice, with half a second added after each wait.
            if (CloudAnimationController.Instance != null)
            {
                while (CloudAnimationController.Instance != null) yield return 0;
                yield return new UnityEngine.WaitForSeconds(0.5f);
            }
            else
            {
                while (LevelUpPanelController.Instance != null) yield return 0;
                yield return new UnityEngine.WaitForSeconds(0.5f);
            }

            if (NoticeController.Instance != null)
            {
                while (NoticeController.Instance != null) yield return 0;
                yield return new UnityEngine.WaitForSeconds(0.5f);
            }

            // While a guide is running the panel is not opened and the flag is cleared, so a later
            // check can try again.
            if (GuideController.Instance.IsGuiding())
            {
                isFirstRechargePanelShow = false;
                yield break;
            }

            isFirstRechargePanelShow = true;
            FirstRechargeController.Create();
            // Once the panel is open, level-ups no longer trigger checks.
            RemoveLevelUpListener();
        }

        public List<RechargeRewardConfig> GetConfigs()
        {
            List<RechargeRewardConfig> list = rewardConfigDic.Values.ToList();
            // Returns a new list that leaves out the claimed milestones.
            list.RemoveAll(r => IsGot(r.ID));
            return list;
        }

        public RechargeRewardConfig GetConfig(int id)
        {
            // The dictionary indexer throws KeyNotFoundException for an id that was not loaded.
            return rewardConfigDic[id];
        }

        public bool IsGot(int id)
        {
            return gotList.IndexOf(id) >= 0;
        }

        public void NewRechargeRewardGet(int id)
        {
            gotList.Add(id);
        }

        public void AddRecharge(int price)
        {
            // Only the local total changes; the claimed ids are untouched.
            RechargeTotalMoney += price;
        }
    }
}
