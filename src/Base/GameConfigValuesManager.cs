/*
 * Loads a key/value JSON config and keeps each raw value. The typed getters parse the stored
 * string as JSON on every call, then read an int, string or float from it. Loading happens on
 * "Manager_Init", or lazily on the first read if the store is empty. Clear empties the store and
 * unregisters both listeners.
 */
using System.Collections.Generic;
using Base;

namespace Base
{
    public class GameConfigValuesManager : LMonoBehaviour
    {
        private const string CONFING_PATH = "GameConfigValues";

        public static GameConfigValuesManager Instance;

        private readonly Dictionary<string, JsonValue> mGameConfigValuesContainer = new Dictionary<string, JsonValue>();

        public GameConfigValuesManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }


        private void Clear()
        {
            mGameConfigValuesContainer.Clear();

            Instance = null;
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        public void InitConfig()
        {
            mGameConfigValuesContainer.Clear();
            JsonValue json = BJUtility.LoadJsonConfig(CONFING_PATH).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                JsonValue configJson = json.Get(i);
                // A repeated key makes Dictionary.Add throw.
                mGameConfigValuesContainer.Add(configJson.Get("key").GetString(), configJson.Get("value"));
            }
        }

        public JsonValue GetValue(string key)
        {
            // Lets reads succeed before "Manager_Init" has fired.
            if (mGameConfigValuesContainer.Count <= 0)
            {
                InitConfig();
            }
            JsonValue json = null;
            if (mGameConfigValuesContainer.ContainsKey(key))
            {
                json = mGameConfigValuesContainer[key];
            }
            else
            {
                BJDebug.LogError(string.Format("GetGlobalJsonByKey Error Key{0}", key));
            }
            // Each stored value is a string holding JSON, parsed again on every read.
            return JsonUtility.ToObjectFromJS(json.GetString());
        }

        public int GetIntValue(string key)
        {
            return GetValue(key).GetInt();
        }

        public string GetStrValue(string key)
        {
            return GetValue(key).GetString();
        }

        public float GetFloatValue(string key)
        {
            return GetValue(key).GetFloat();
        }

        /// <summary>
        /// 是否开启圣诞
        /// </summary>
        /// <returns></returns>
        public bool IsChristmasOpen()
        {
            // True only when the value is exactly 1.
            return Instance.GetIntValue("OpenChristmas") == 1 ? true : false;
        }
    }
}
