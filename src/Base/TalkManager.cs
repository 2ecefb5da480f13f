/*
 * Loads the dialog config on Manager_Init, groups the rows by ChatID and sorts each group by Sort
 * in ascending order. GetConfigList returns a group or null. Clear drops the singleton and the
 * data and unregisters both listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class TalkManager : LMonoBehaviour
    {
        private const string CONFIG_PATH = "GameConfigTaskTalk";
        public static TalkManager Instance;
        private Dictionary<int, List<TalkConfig>> talkDic = new Dictionary<int, List<TalkConfig>>();

        public TalkManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        private void Init()
        {
            JsonValue rootJson = BJUtility.LoadJsonConfig(CONFIG_PATH).Get("root");
            for(int i = 0; i < rootJson.GetLength(); i++)
            {
                TalkConfig config = new TalkConfig(rootJson.Get(i));
                // A list is created the first time a ChatID appears, and later rows with the same
                // id are appended to it.
                if(!talkDic.ContainsKey(config.ChatID))
                {
                    talkDic[config.ChatID] = new List<TalkConfig>();
                }
                talkDic[config.ChatID].Add(config);
            }

            foreach (int key in talkDic.Keys)
            {
                // Subtracting the keys gives an ascending order; Sort values 3, 1 and 2 end up as
                // 1, 2, 3.
                talkDic[key].Sort(new Comparison<TalkConfig>((x, y) =>
                    {
                        return x.Sort - y.Sort;
                    }));
            }
        }

        private void Clear()
        {
            Instance = null;
            talkDic.Clear();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        public List<TalkConfig> GetConfigList(int chatId)
        {
            if(talkDic.ContainsKey(chatId))
            {
                // Returns the stored list itself, not a copy, so callers share the sorted data.
                return talkDic[chatId];
            }
            else
            {
                // An unknown id yields null, not an empty list.
                return null;
            }
        }
    }
}
