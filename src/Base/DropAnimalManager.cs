/*
 * Keeps the animal drops of the player, or of a visited player, keyed by string id. The entries
 * come from fetch_player_info or fetch_visit_info profiles and from ANIMAL_MESSAGE pushes, and the
 * matching clear events empty them. Refresh reschedules itself using the shortest wait until a
 * pending animal is due, capped at MIN_UPDATE. In the main scene it also asks DropAnimalController
 * to spawn the animals now due. IsActive is the one-time gate between a due entry and its spawn,
 * and Animal widgets read entries through GetInfo and remove them once collected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class DropAnimalManager : LMonoBehaviour
    {
        private const string CONFIG_ANIMAL_PATH = "GameConfigAnimal";
        private const int MIN_UPDATE = 150;

        public static DropAnimalManager Instance ;

        public DropAnimalManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance()
                .AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up", OnLevelUp);
            EventNotificationCenter.GetInstance()
                .AddListener<JsonValue>("fetch_visit_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("visit_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);

            MessageManager.Instance.AddListener(MessageProtocol.ANIMAL_MESSAGE, OnGetAnimalMsg);
        }

        public Dictionary<string, DropAnimalInfo> animalInfoDict = new Dictionary<string, DropAnimalInfo>();
        /// <summary>
        /// This is shared by all instances. Refresh lowers it for one pass and then sets it back to
        /// MIN_UPDATE.
        /// </summary>
        private static int countTime = MIN_UPDATE;
        /// <summary>
        /// Each Refresh bumps this counter, so only the most recently scheduled timer goes on to
        /// call Refresh.
        /// </summary>
        private int refreshGeneration;

        private void InitConfig()
        {
            animalInfoDict.Clear();
        }

        private void OnLevelUp(int pre, int cur)
        {
            if (PlayerLevelManager.Instance.currentLevel >= GameConfigValuesManager.Instance.GetIntValue("DropAnimalLevel"))
            {
                DropAnimalController.Instance.Init();
                // The handler unsubscribes once the level is reached, so later level-ups no longer
                // trigger spawning.
                EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", OnLevelUp);
            }
        }

        private void OnGetAnimalMsg(JsonValue json)
        {
            DropAnimalInfo info = new DropAnimalInfo(json);
            AddAnimal(info);
            Refresh();
        }

        /// <summary>
        /// The dictionary is not cleared first; entries with an existing id are replaced by
        /// AddAnimal.
        /// </summary>
        private void LoadNetInfo(JsonValue profileJson)
        {
            JsonValue json = profileJson.Get("animalInfo");
            for (int i = 0, n = json.GetLength(); i < n; ++i)
            {
                DropAnimalInfo info = new DropAnimalInfo(json.Get(i));
                AddAnimal(info);
            }
        }

        public bool IsActive(string id)
        {
            if (animalInfoDict.ContainsKey(id))
            {
                // This is true only once per entry: when its time has come and it was not yet
                // flagged. Unknown ids, future entries and already flagged entries return false.
                if (animalInfoDict[id].Time <= GameManager.GetInstance().GetCurrentTime() && !animalInfoDict[id].isActive)
                {
                    animalInfoDict[id].isActive = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public bool Refresh()
        {
            foreach (string s in animalInfoDict.Keys)
            {
                if (animalInfoDict[s].Time <= GameManager.GetInstance().GetCurrentTime())
                {
                    continue;
                }
                // Example: entries due in 40 and 90 set countTime to 40. With none pending, or all
                // more than MIN_UPDATE away, it stays 150.
                int time = (int)(animalInfoDict[s].Time - GameManager.GetInstance().GetCurrentTime());
                if (countTime > time && time > 0)
                {
                    countTime = time;
                }
            }

            int generation = ++refreshGeneration;
            // The callback compares generations before calling Refresh, so a timer made stale by a
            // later Refresh does nothing. Refresh itself always returns false.
            CreateTimeTask(0f, countTime, () => generation == refreshGeneration && Refresh()).Start();
            countTime = MIN_UPDATE;

            // Rescheduling happens in every scene, but spawning happens only in the main scene.
            if (HTSceneManager.GetInstance().GetCurrentScene().GetName() != HTSceneManager.GetInstance().sceneMain)
            {
                return false;
            }

            DropAnimalController.Instance.Init();

            return false;
        }

        private void ClearPlayerInfo()
        {
            animalInfoDict.Clear();
        }

        private void Clear()
        {
            Instance = null;
            animalInfoDict.Clear();

            EventNotificationCenter.GetInstance()
                .RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance()
                .RemoveListener<JsonValue>("fetch_visit_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("visit_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);

            MessageManager.Instance.RemoveListener(MessageProtocol.ANIMAL_MESSAGE, OnGetAnimalMsg);
        }

        public void AddAnimal(DropAnimalInfo info)
        {
            // Any entry with the same StrID is replaced, which also resets its isActive flag.
            if (animalInfoDict.ContainsKey(info.StrID))
            {
                animalInfoDict[info.StrID] = info;
            }
            else
            {
                animalInfoDict.Add(info.StrID, info);
            }
        }

        public void UpdateAnimal(JsonValue json)
        {
            // An empty value is ignored and the dictionary is left as it is.
            if (json.GetLength() > 0)
            {
                DropAnimalInfo info = new DropAnimalInfo(json);
                AddAnimal(info);
            }
        }

        public string GetAnimalNameById(int id)
        {
            return id.ToString();
        }

        public void RemoveAnimal(string id)
        {
            if (animalInfoDict.ContainsKey(id))
            {
                animalInfoDict.Remove(id);
            }
        }

        public DropAnimalInfo GetInfo(string id)
        {
            // Throws KeyNotFoundException for an unknown id.
            return animalInfoDict[id];
        }
    }
}
