/*
 * Loads UI role display settings from the GameConfigUIRole JSON file and serves them by id. Each
 * element of the file's "root" array becomes one UIRoleConfig. The table is filled on
 * "Manager_Init" and emptied, with Instance cleared, on "Manager_Clear".
 */
using System.Collections.Generic;
using BJFramework;
using UnityEngine;

namespace Base
{
    public class UIRoleConfig
    {
        public UIRoleConfig(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            PreName = json.Get("preName").GetString();

            HideList = new List<string>();
            // The "hide" value is a string that holds a JSON array, so it is parsed separately,
            // and each element becomes one entry of HideList.
            JsonValue hideJson = JsonUtility.ToObjectFromJS(json.Get("hide").GetString());
            for (int i = 0; i < hideJson.GetLength(); i++)
            {
                HideList.Add(hideJson.Get(i).GetString());
            }

            Scale = json.Get("scale").GetInt();
            // The Euler and offset values are also stored as JSON text; each is parsed on its own
            // and read as a Vector3, and the left and right pairs are independent.
            LeftEuler = JsonUtility.ToObjectFromJS(json.Get("lEuler").GetString()).GetVector3();
            LeftOffset = JsonUtility.ToObjectFromJS(json.Get("lOffset").GetString()).GetVector3();
            RightEuler = JsonUtility.ToObjectFromJS(json.Get("rEuler").GetString()).GetVector3();
            RightOffset = JsonUtility.ToObjectFromJS(json.Get("rOffset").GetString()).GetVector3();
        }

        public int ID { get; private set; }
        public string PreName { get; private set; }
        public List<string> HideList { get; private set; }
        public int Scale { get; private set; }
        public Vector3 LeftEuler { get; private set; }
        public Vector3 LeftOffset { get; private set; }
        public Vector3 RightEuler { get; private set; }
        public Vector3 RightOffset { get; private set; }
    }

    public class UIRoleManager : LMonoBehaviour
    {

        public static UIRoleManager Instance;

        const string CONFIG_PATH = "GameConfigUIRole";

        /// <summary>
        /// Keyed by ID; a repeated id makes Dictionary.Add throw, and so does a second InitConfig
        /// without a Clear in between.
        /// </summary>
        Dictionary<int, UIRoleConfig> idToConfig = new Dictionary<int, UIRoleConfig>();

        public UIRoleManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        void InitConfig()
        {
            JsonValue json = BJUtility.LoadJsonConfig(CONFIG_PATH).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                UIRoleConfig config = new UIRoleConfig(json.Get(i));
                idToConfig.Add(config.ID, config);
            }
        }

        void Clear()
        {
            Instance = null;
            idToConfig.Clear();
        }

        /// <summary>
        /// Returns null for an unknown id, and for every id before InitConfig has run.
        /// </summary>
        public UIRoleConfig GetConfig(int id)
        {
            if (idToConfig.ContainsKey(id))
            {
                return idToConfig[id];
            }
            return null;
        }
    }
}
