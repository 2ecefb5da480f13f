/*
 * Keeps the player's friend-related lists in memory, grouped by an integer friend type, plus a
 * separate set of locally added NPC friends, and keeps them in step with server replies and pushed
 * messages. The lists are filled when a "fetch_player_info" event arrives, then changed by add and
 * delete replies, recommend fetches and pushed messages on message ids 1 and 4. Each such change
 * goes through RefreshPage, which re-arms the notification button and fires onChange. A list of
 * ids already given flowers is requested after the player info loads and is emptied on
 * "across_day". A visit sends a request, waits on the pause flag until a cloud animation ends,
 * then builds a VisitInfo and loads a visit scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Base
{
    public class FriendManager : LMonoBehaviour
    {
        #region Property

        /// <summary>
        /// 好友最大邀请数量
        /// </summary>
        public int FBInviteLimit
        {
            get
            {
                // Zero counts as not yet loaded, so a configured zero is read from the config
                // again on every access.
                if (mFBInviteLimit == 0)
                {
                    mFBInviteLimit = GameConfigValuesManager.Instance.GetIntValue("FaceBookInviteLimit");
                }
                return mFBInviteLimit;
            }
        }

        /// <summary>
        /// 好友最大数量
        /// </summary>
        public int FriendMax
        {
            get
            {
                // Any value of zero or below is re-read from the config on each access; the same
                // holds for FansMax and AttentMax.
                if (friendMax <= 0)
                {
                    friendMax = GameConfigValuesManager.Instance.GetIntValue("FriendLimit");
                }
                return friendMax;
            }
        }

        /// <summary>
        /// 粉丝最大数量
        /// </summary>
        public int FansMax
        {
            get
            {
                if (fansMax <= 0)
                {
                    fansMax = GameConfigValuesManager.Instance.GetIntValue("FansLimit");
                }
                return fansMax;
            }
        }

        /// <summary>
        /// 关注最大数
        /// </summary>
        public int AttentMax
        {
            get
            {
                if (attentMax <= 0)
                {
                    attentMax = GameConfigValuesManager.Instance.GetIntValue("AttentLimit");
                }
                return attentMax;
            }
        }

        /// <summary>
        /// Set by the constructor and set back to null by Clear.
        /// </summary>
        public static FriendManager Instance { get; private set; }

        /// <summary>
        /// Null until the first visit reply is handled in _VisitSuccess; it then keeps the last
        /// visited player.
        /// </summary>
        public VisitInfo BaseVisitInfo { get; private set; }

        #endregion


#pragma warning disable 0414
        /// <summary>
        /// Id of the notification button used by AddNotifyEvent and IsNotifyActive.
        /// </summary>
        private const int NOTIFY_ID = 202;
#pragma warning restore 0414

        /// <summary>
        /// Invoked by RefreshPage after a friend list or the gift list changes.
        /// </summary>
        public EventNotificationCenter.Callback onChange;

        private int mFBInviteLimit;

        private int friendMax;
        private int fansMax;
        private int attentMax;

        /// <summary>
        /// Set true when a visit request is sent and cleared by the cloud animation callback;
        /// _VisitSuccess waits on it before loading the scene.
        /// </summary>
        private bool pause;


        //key - FriendType
        private Dictionary<int, List<FriendInfo>> mFriendListDict = new Dictionary<int, List<FriendInfo>>();

        /// <summary>
        /// NPC friends keyed by GpId, kept apart from mFriendListDict, so GetCount, Contains,
        /// GetFriendInfo and Remove never see them. Only GetFriendListByType for the Friend type
        /// adds them, and neither Clear nor ClearPlayerInfo empties this dictionary.
        /// </summary>
        private Dictionary<string, FriendInfo> roleNpc = new Dictionary<string, FriendInfo>();

        public FriendManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);

            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);

            // Message ids 1 and 4 both carry friend add or delete pushes for the same handler.
            MessageManager.Instance.AddListener(1, OnGetFriendMessage);
            MessageManager.Instance.AddListener(4, OnGetFriendMessage);

            // The notify button may not exist yet at construction, so it is wired when the UI
            // reports it has finished initialising.
            EventNotificationCenter.GetInstance().AddListener("ui_init_over", AddNotifyEvent);

            EventNotificationCenter.GetInstance().AddListener("across_day", ClearGiveFlowerList);
        }

        /// <summary>
        /// Entries are appended without checking for an existing GpId, so a second fetch without
        /// "player_info_clear" in between leaves duplicates; the gift list request follows the
        /// friend load.
        /// </summary>
        private void LoadNetInfo(JsonValue json)
        {
            JsonValue friendList = json.Get("friendInfo").Get("friends");
            BJDebug.LogCG(this, JsonUtility.ToString(friendList));

            for (int i = 0; i < friendList.GetLength(); i++)
            {
                AddInfo(new FriendInfo(friendList.Get(i)));
            }

            GetGiveList();
        }

        /// <summary>
        /// Returns gpId itself when it is an NPC key, otherwise the empty string; the scan gives
        /// the same answer as IsNpc.
        /// </summary>
        public string GetRoleId(string gpId)
        {
            foreach (string id in roleNpc.Keys)
            {
                if (id == gpId)
                {
                    return id;
                }
            }
            return string.Empty;
        }

        private void ClearPlayerInfo()
        {
            mFriendListDict.Clear();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        private void Clear()
        {
            Instance = null;

            mFriendListDict.Clear();

            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);

            MessageManager.Instance.RemoveListener(1, OnGetFriendMessage);
            MessageManager.Instance.RemoveListener(4, OnGetFriendMessage);

            EventNotificationCenter.GetInstance().RemoveListener("ui_init_over", AddNotifyEvent);

            EventNotificationCenter.GetInstance().RemoveListener("across_day", ClearGiveFlowerList);
        }

        /// <summary>
        /// Creates the list for a type on first use; there is no duplicate check, which is why the
        /// add paths call Remove first.
        /// </summary>
        private void AddInfo(FriendInfo info)
        {
            if (!mFriendListDict.ContainsKey(info.Type))
            {
                mFriendListDict.Add(info.Type, new List<FriendInfo>());
            }

            mFriendListDict[info.Type].Add(info);
        }

        /// <summary>
        /// Uses List.Remove, which matches by Equals and removes only the first match.
        /// </summary>
        private void RemoveInfo(FriendInfo info)
        {
            if (!mFriendListDict.ContainsKey(info.Type))
            {
                BJDebug.Log("Can not delete friendInfo");
                return;
            }
            mFriendListDict[info.Type].Remove(info);
        }

        /// <summary>
        /// Strips the id from every type's list, so a player moving between types, say from
        /// Recommend to Friend, ends up only in the list AddInfo then puts it in.
        /// </summary>
        private void Remove(string friendId)
        {
            foreach (int type in mFriendListDict.Keys)
            {
                UIHelper.RemoveElements(mFriendListDict[type], (info) =>
                {
                    return info.GpId == friendId;
                },
                null
                );
            }
        }

        /// <summary>
        /// Looks only at server-sent lists, so NPC friends are reported as absent.
        /// </summary>
        public bool Contains(FriendType type, string gpId)
        {
            bool exist = false;
            if (mFriendListDict.ContainsKey((int)type))
            {
                foreach (FriendInfo info in mFriendListDict[(int)type])
                {
                    if (gpId == info.GpId)
                    {
                        exist = true;
                        break;
                    }
                }
            }

            return exist;
        }

        /// <summary>
        /// Returns the first match across all types; NPC friends are not searched and an unknown id
        /// yields null.
        /// </summary>
        public FriendInfo GetFriendInfo(string gpid)
        {
            foreach (List<FriendInfo> infolist in mFriendListDict.Values)
            {
                foreach (FriendInfo info in infolist)
                {
                    if (info.GpId == gpid)
                    {
                        return info;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 根据类型取出对应的列表 type类型（可能有多种）
        /// </summary>
        public List<FriendInfo> GetFriendListByType(int type)
        {
            // A fresh list is built on each call, so adding to or removing from it leaves the
            // stored lists unchanged; for the Friend type the NPC entries come first.
            List<FriendInfo> friends = new List<FriendInfo>();

            if (type == (int)FriendType.Friend)
            {
                foreach (FriendInfo info in roleNpc.Values)
                {
                    friends.Add(info);
                }
            }

            if (mFriendListDict.ContainsKey(type))
            {
                friends.AddRange(mFriendListDict[type]);
            }

            return friends;
        }

        /// <summary>
        /// 检测添加好友上限
        /// </summary>
        /// <returns></returns>
        public bool CheckAddFriend()
        {
            // NPCs are not counted; with FriendMax 50 and 49 server-sent friends this returns
            // true, and with 50 it returns false.
            return GetCount((int)FriendType.Friend) < FriendMax;
        }

        public int GetCount(int type)
        {
            return mFriendListDict.ContainsKey(type) ? mFriendListDict[type].Count : 0;
        }

        /// <summary>
        /// 添加机器人好友
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="roleName"></param>
        public void AddNpcFriend(string roleId, string roleName)
        {
            // An NPC uses roleId as both its id and GpId, the player max level and the Friend
            // type.
            FriendInfo info = new FriendInfo(roleId, roleName, roleId, PlayerLevelManager.Instance.MAX_LEVEL, FriendType.Friend, 0);

            // A repeated roleId is ignored, so the first name given for it is kept.
            if (!roleNpc.ContainsKey(info.GpId))
            {
                roleNpc.Add(info.GpId, info);
            }
        }

        public bool IsVisitNpc()
        {
            bool flag = false;

            if (BaseVisitInfo != null)
            {
                flag = IsNpc(BaseVisitInfo.GpId);
            }
            return flag;
        }


        public int GetNpcCount()
        {
            return roleNpc.Count;
        }

        /// <summary>
        /// 是否是npc
        /// </summary>
        /// <param name="gpId"></param>
        /// <returns></returns>
        public bool IsNpc(string gpId)
        {
            return roleNpc.ContainsKey(gpId);
        }


        //刷新界面
        private void RefreshPage()
        {
            // Re-arms the notification before listeners run, so they see an updated badge count.
            AddNotifyEvent();

            if (onChange != null)
            {
                onChange();
            }
        }

        /// <summary>
        /// Empties the list but keeps it non-null, so GetGiveList will not re-request it and
        /// ContainsGive is false for every id until new gifts are sent.
        /// </summary>
        private void ClearGiveFlowerList()
        {
            if (giveList != null)
            {
                giveList.Clear();
            }
        }

        private void AddNotifyEvent()
        {
            // Returns quietly while the button is not registered, for example before
            // "ui_init_over".
            if (NotifyManager.Instance.GetOpBtn(NOTIFY_ID) == null)
            {
                return;
            }

            // In visit mode the count callback is not attached, but Notify is still called.
            if (!GlobalConfig.isVisitModel)
            {
                NotifyManager.Instance.GetOpBtn(NOTIFY_ID).SetNotifyEvent(CheckNotify);
            }

            NotifyManager.Instance.Notify(NOTIFY_ID);
        }

        public bool IsNotifyActive()
        {
            // In visit mode the badge is always reported inactive.
            if (!GlobalConfig.isVisitModel)
            {
                return NotifyManager.Instance.GetOpBtn(NOTIFY_ID).IsNotifyActive();
            }
            return false;
        }

        /// <summary>
        /// The badge count is the number of entries in the Fans list, or 0 when that list was never
        /// created.
        /// </summary>
        private int CheckNotify()
        {
            return mFriendListDict.ContainsKey((int)FriendType.Fans) ? mFriendListDict[(int)FriendType.Fans].Count : 0;
        }

        /// <summary>
        /// 访问好友
        /// </summary>
        /// <param name="uid">第三方uid</param>
        /// <param name="thirdUID">访问按第三方ID查找 0=>false 1=>true</param> 
        public void VisitRequest(string uid, bool thirdUID = false)
        {
            // Raised before sending so the success coroutine cannot pass its wait before the cloud
            // animation has run.
            pause = true;

            SocketNetCommand command = new SocketNetCommand(mBehavior, 20009, VisitSuccess, VisitFailed);
            // A third-party uid lookup also needs the last area id; otherwise the id is sent as a
            // friendId.
            if(thirdUID)
            {
                command.AddField("uid", uid);
                command.AddField("areaId", SessionManager.GetInstance().GetLastAreaId());
            }
            else
            {
                command.AddField("friendId", uid);
            }
            command.UnAddGID();
            SocketManager.GetInstance().Send(command);
        }

        private void VisitSuccess(JsonValue json)
        {
            // The reverse cloud animation clears pause when it ends, which releases the coroutine
            // started below.
            CloudAnimationController.Create().PlayReverse(() =>
            {
                pause = false;
            });

            StartCoroutine(_VisitSuccess(json));
        }

        private IEnumerator _VisitSuccess(JsonValue json)
        {
            // Yields one frame at a time until the animation callback has cleared pause.
            while (pause)
            {
                yield return 0;
            }

            BJDebug.Log(this, JsonUtility.ToString(json));

            if (SceneController.Instance != null)
            {
                SceneController.Instance.StopInit();
            }

            // Listeners are told to drop old visit data before the new userInfo is broadcast to
            // them.
            EventNotificationCenter.GetInstance().Broadcast("visit_info_clear");
            EventNotificationCenter.GetInstance().Broadcast("fetch_visit_info", json.Get("userInfo"));

            NetHeartBeatManager.Instance.StopHeartBeat();

            BaseVisitInfo = new VisitInfo(json.Get("userInfo"));

            // For an NPC the name from the server reply is replaced by the locally stored NPC
            // name.
            if (IsVisitNpc())
            {
                BaseVisitInfo.Name = roleNpc[BaseVisitInfo.GpId].Name;
            }

            while (pause)
            {
                yield return 0;
            }

            // The scene is initialised before it is handed to the scene manager.
            HTScene visitScene = new VisitScene();

            visitScene.Init();
            HTSceneManager.GetInstance().LoadScene(visitScene);
        }

        private void VisitFailed(JsonValue json)
        {
            ConfirmDlg.CreateErrorInfo(json);
        }

        /// <summary>
        /// 添加好友
        /// </summary>
        /// <param name="friendId"></param>
        /// <param name="type"></param>
        public void AddFriendRequest(string friendId, int type)
        {
            SocketNetCommand request = new SocketNetCommand(mBehavior, 21192, AddFriendSuccess, AddFriendFailed);
            request.AddField("gpId", PlayerInfo.GetInstance().GetGpId());
            request.AddField("friendId", friendId);
            request.AddField("type", type);
            SocketManager.GetInstance().Send(request);
        }

        /// <summary>
        /// Any existing entry with this GpId is removed from all type lists before the new one is
        /// added, so the player appears only under the returned type.
        /// </summary>
        private void AddFriendSuccess(JsonValue json)
        {
            JsonValue friendJson = json.Get("friendInfo");
            FriendInfo newInfo = new FriendInfo(friendJson);
            Remove(newInfo.GpId);
            AddInfo(newInfo);

            RefreshPage();
        }

        private void AddFriendFailed(JsonValue json)
        {
            int status = json.Get("sc").GetInt();
            WeakTipController.Create(LanguageTool.GetText(LanguageFriendKeys.friend_add_fail));
        }

        /// <summary>
        /// 删除好友
        /// </summary>
        /// <param name="info"></param>
        public void DeleteFriendRequest(FriendInfo info)
        {
            // The reply is not used to find the friend, so the GpId is captured here for
            // DeleteFriendSuccess.
            SocketNetCommand request = new SocketNetCommand(mBehavior, 21193,
                json => this.DeleteFriendSuccess(json, info.GpId), DeleteFriendFailed);
            request.AddField("gpId", PlayerInfo.GetInstance().GetGpId());
            request.AddField("friendId", info.GpId);
            SocketManager.GetInstance().Send(request);
        }

        private void DeleteFriendSuccess(JsonValue json, string friendId)
        {
            Remove(friendId);

            RefreshPage();
        }

        private void DeleteFriendFailed(JsonValue json)
        {
            WeakTipController.Create(LanguageTool.GetText(LanguageFriendKeys.friend_remove_fail));
        }

        /// <summary>
        /// 获取推荐好友
        /// </summary>
        public void OnFetchRecommend()
        {
            // A non-empty recommend list is served from memory with only a refresh; the server is
            // asked only when no list exists or it is empty.
            if (mFriendListDict.ContainsKey((int)FriendType.Recommend))
            {
                if (mFriendListDict[(int)FriendType.Recommend].Count != 0)
                {
                    RefreshPage();
                    return;
                }
                else
                {
                    mFriendListDict[(int)FriendType.Recommend].Clear();
                }
            }
            SocketNetCommand request = new SocketNetCommand(mBehavior, 21196, OnFetchRecommendSuccess,
                OnFetchRecommendFailed);
            request.SetIsBlock(false);
            SocketManager.GetInstance().Send(request);
        }

        /// <summary>
        /// Recommend entries are appended without removing matching GpIds from other lists.
        /// </summary>
        private void OnFetchRecommendSuccess(JsonValue json)
        {
            JsonValue jsonLst = json.Get("recommendList");
            for (int i = 0; i < jsonLst.GetLength(); i++)
            {
                FriendInfo info = new FriendInfo(jsonLst.Get(i));
                AddInfo(info);
            }

            RefreshPage();
        }

        private void OnFetchRecommendFailed(JsonValue json)
        {
            WeakTipController.Create(JsonUtility.ToString(json));
            BJDebug.Log("OnFetchRecommendFailed failed " + JsonUtility.ToString(json));
        }

        /// <summary>
        /// 友情花园消息
        /// </summary>
        /// <param name="json"></param>
        private void OnGetFriendMessage(JsonValue json)
        {
            BJDebug.Log(JsonUtility.ToString(json));
            bool isRefreashPage = false;
            FriendInfo info = new FriendInfo(json);
            // Add replaces any existing entry for the GpId, Delete removes it from every list, and
            // any other handle type is logged with no refresh.
            switch (info.GetHandleType())
            {
                case HandleType.Add:
                    Remove(info.GpId);
                    AddInfo(info);
                    isRefreashPage = true;
                    break;
                case HandleType.Delete:
                    Remove(info.GpId);
                    isRefreashPage = true;
                    break;
                default:
                    BJDebug.Log("this handleType about friend is error");
                    break;
            }

            if (isRefreashPage)
            {
                RefreshPage();
            }
        }

        /// <summary>
        /// 赠送花朵
        /// </summary>
        public void SendGiveFlower(string friendId, SystemDelegate.NetDelegate onSuccess = null)
        {
            // On success the reward currency is applied, the id is recorded in giveList when that
            // list is loaded, the caller's callback runs and then the task event fires.
            SocketNetCommand request = new SocketNetCommand(mBehavior, 21197,
                json =>
                {
                    RewardManager.Instance.ProcessCurrency(json);

                    // giveList is null until the first 21199 reply; it is updated only once
                    // loaded.
                    if (giveList != null && !giveList.Contains(friendId))
                    {
                        giveList.Add(friendId);
                    }

                    if (onSuccess != null)
                    {
                        onSuccess(json);
                    }
                    TaskEventManager.Instance.OnSendFlower();
                }, GiveFlowerFail);
            request.AddField("targetGpId", friendId);
            // Sent through the delay manager, not directly on the socket like the other requests.
            SocketDelayManager.Instance.SendDelay(request, false);
        }

        private void GiveFlowerFail(JsonValue json)
        {
            WeakTipController.Create("GiveFlowerFail:" + json.Get("sc").GetString());
        }

        /// <summary>
        /// Requests the list only while it has never been loaded; ClearGiveFlowerList leaves it
        /// non-null, so it is not fetched again.
        /// </summary>
        private void GetGiveList()
        {
            if (giveList == null)
            {
                SocketNetCommand request = new SocketNetCommand(mBehavior, 21199, OnGiveSuccess);
                request.SetIsBlock(false);
                SocketManager.GetInstance().Send(request);
            }
        }

        private void OnGiveSuccess(JsonValue json)
        {
            JsonValue giveJson = json.Get("giveList");

            //判断界面是否需要刷新
            bool isRefresh = false;
            // A null giveList in the reply still yields an empty, non-null list, so GetGiveList
            // will not request it again.
            giveList = new List<string>();
            if (!giveJson.IsNull())
            {
                
                string personId = string.Empty;

                // Duplicate ids are dropped; for ["a","a","b"] the list becomes [a,b] and a
                // refresh runs, while an empty reply skips the refresh.
                for (int i = 0, length = giveJson.GetLength(); i < length; i++)
                {
                    personId = giveJson.Get(i).GetString();
                    if (!giveList.Contains(personId))
                    {
                        giveList.Add(personId);
                        isRefresh = true;
                    }
                }
            }
            if (isRefresh)
            {
                RefreshPage();
            }
        }

        public bool ContainsGive(string gpid)
        {
            // False for every id until the gift list has loaded.
            return giveList != null && giveList.Contains(gpid);
        }

        /// <summary>
        /// 获取已赠送列表
        /// </summary>
        private List<string> giveList;

    }
}
