/*
 * Holds per-model click settings read from the "SceneModelClick" game config and answers lookups
 * by model name. The table is filled when "Manager_Init" is broadcast, and it is emptied, with
 * Instance cleared, on "Manager_Clear".
 */
using System.Collections.Generic;
using BJFramework;
using UnityEngine;

namespace Base
{
    public class ModelClickConfig
    {
        public ModelClickConfig(JsonValue json)
        {
            Name = json.Get("name").GetString();
            Effect = json.Get("effect").GetString();
            Audio = json.Get("audio").GetString();
            IsSound = json.Get("isSound").GetBoolean();
            SoundWithEffect = json.Get("withEffect").GetBoolean();
        }

        public string Name { get; private set; }
        public string Effect { get; private set; }
        public string Audio { get; private set; }
        public bool IsSound { get; private set; }
        public bool SoundWithEffect { get; private set; }
    }

    public class SceneModelClickManager : LMonoBehaviour
    {
        public static SceneModelClickManager Instance;

        /// <summary>
        /// Keyed by ModelClickConfig.Name; Dictionary.Add throws on a repeated name, so names must
        /// be unique and InitConfig must not run a second time without Clear in between.
        /// </summary>
        Dictionary<string, ModelClickConfig> configDic = new Dictionary<string, ModelClickConfig>();

        public SceneModelClickManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        void InitConfig()
        {
            JsonValue json = GameConfigValuesManager.Instance.GetValue("SceneModelClick");
            for (int i = 0; i < json.GetLength(); i++)
            {
                ModelClickConfig config = new ModelClickConfig(json.Get(i));
                configDic.Add(config.Name, config);
            }
        }

        void Clear()
        {
            Instance = null;
            configDic.Clear();
        }

        /// <summary>
        /// Returns null for a name with no entry, and for every name before InitConfig has run.
        /// </summary>
        public ModelClickConfig GetConfig(string name)
        {
            if (configDic.ContainsKey(name))
            {
                return configDic[name];
            }
            return null;
        }
    }
}
