/*
 * Keeps the pending balls keyed by ball id. Entries come from the "fetch_player_info" event and
 * from pushed messages of type 7. Only a pushed ball that is new spawns a scene object through
 * BallPlace. Both clear events empty the dictionary. "Manager_Clear" also drops the instance and
 * unregisters every listener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Base;

namespace Base
{
    public class BallManager : LMonoBehaviour
    {
        public static BallManager Instance { get; private set; }
        Dictionary<string, FriendBallInfo> ballInfoDic = new Dictionary<string, FriendBallInfo>();

        public BallManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().AddListener("visit_info_clear", ClearPlayerInfo);

            MessageManager.Instance.AddListener(7, OnReveiceFlower);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        void LoadNetInfo(JsonValue json)
        {
            // Reads the "ballonInfo" array under "friendInfo"; each element carries gpId, icon,
            // name and id.
            JsonValue hootInfos = json.Get("friendInfo").Get("ballonInfo");
            FriendBallInfo info = null;

            string gpid = "";
            string icon = "";
            string name = "";
            string ballId = string.Empty;

            for (int i = 0; i < hootInfos.GetLength(); i++)
            {
                gpid = hootInfos.Get(i).Get("gpId").GetString();
                icon = hootInfos.Get(i).Get("icon").GetString();
                name = hootInfos.Get(i).Get("name").GetString();
                ballId = hootInfos.Get(i).Get("id").GetString();
                info = new FriendBallInfo(gpid, name, icon, ballId);
                // Add throws if the id is already present, unlike OnReveiceFlower, which checks
                // first.
                ballInfoDic.Add(info.ballId, info);
            }
        }

        void OnReveiceFlower(JsonValue json)
        {
            // Pushed balls are ignored in visit mode.
            if (GlobalConfig.isVisitModel)
            {
                return;
            }

            string gpid = json.Get("gpId").GetString();
            string icon = json.Get("icon").GetString();
            string name = json.Get("name").GetString();
            string ballId = json.Get("id").GetString();

            // A repeated id is ignored, so each pushed ball spawns at most once.
            if (!ballInfoDic.ContainsKey(ballId))
            {
                ballInfoDic.Add(ballId, new FriendBallInfo(gpid, name, icon, ballId));
                SceneController.Instance.ballPlace.Create(ballInfoDic[ballId]);
            }
        }

        /// <summary>
        /// Lazy iterator over the dictionary: removing a ball while a caller is still enumerating
        /// makes the next step throw InvalidOperationException.
        /// </summary>
        public System.Collections.IEnumerable GetBallInfo()
        {
            foreach (var info in ballInfoDic.Values)
            {
                yield return info;
            }
        }

        public void RemoveBallInfo(string ballId)
        {
            if (ballInfoDic.ContainsKey(ballId))
            {
                ballInfoDic.Remove(ballId);
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public FriendBallInfo GetBallInfo(string ballId)
        {
            FriendBallInfo result;

            if (!ballInfoDic.TryGetValue(ballId, out result))
            {
                return null;
            }

            return result;
        }

        private void ClearPlayerInfo()
        {
            ballInfoDic.Clear();
        }

        private void Clear()
        {
            Instance = null;
            ClearPlayerInfo();
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().RemoveListener("visit_info_clear", ClearPlayerInfo);

            MessageManager.Instance.RemoveListener(7, OnReveiceFlower);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }
    }
}
