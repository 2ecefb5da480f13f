/*
 * Takes Facebook data handed in as JSON arrays. Invites are parsed and broadcast straight away.
 * For friends, each uid is looked up on the server to find a game account. Lookups that were
 * cached, succeeded or failed all add to one counter, and once every friend is counted, the
 * friends with an account in the same area are broadcast with LoginID set. On the login event it
 * downloads the player's own Facebook picture, saves it under a new file name, makes it the
 * player's icon and uploads it. Listeners are added in the constructor and removed by the
 * Manager_Clear event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Base
{
    public class FacebookManager : LMonoBehaviour
    {
        public FacebookManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("facebook_login", OnLogin);
            EventNotificationCenter.GetInstance().AddListener<RewardInfo>("facebook_first_bind", ShowReward);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        public static FacebookManager Instance { get; protected set; }

        private List<FacebookFriendInfo> infoList = new List<FacebookFriendInfo>();
        /// <summary>
        /// Caches lookups by Facebook uid across calls, and only for lookups that returned a game
        /// uid.
        /// </summary>
        private Dictionary<string, PlayerAreaInfo> facebookPlayerDic = new Dictionary<string, PlayerAreaInfo>();
        /// <summary>
        /// Counts completed lookups for the current friend batch. It is compared with
        /// infoList.Count to decide when the batch is finished.
        /// </summary>
        private int checkTimes = 0;

        public void AddInviteInfo(string val)
        {
            List<FacebookInviteInfo> list = new List<FacebookInviteInfo>();
            JsonValue json = JsonUtility.ToObjectFromJS(val);
            for (int i = 0, max = json.GetLength(); i < max; i++)
            {
                string name = json.Get(i).Get("name").GetString();
                string imageUrl = json.Get(i).Get("imageUrl").GetString();
                string token = json.Get(i).Get("inviteToken").GetString();
                list.Add(FacebookInviteInfo.Create(name, imageUrl, token));
            }

            EventNotificationCenter.GetInstance().Broadcast("facebook_invite", list);
        }

        private string myUid;
        private string myImageUrl;

        public void AddFriendInfo(string val)
        {
            // Starts a new batch. With an empty array no lookup runs, so nothing is broadcast for
            // that call.
            infoList.Clear();
            checkTimes = 0;
            List<string> uids = new List<string>();
            JsonValue json = JsonUtility.ToObjectFromJS(val);
            for (int i = 0, max = json.GetLength(); i < max; i++)
            {
                string name = json.Get(i).Get("name").GetString();
                string imageUrl = json.Get(i).Get("imageUrl").GetString();
                string uid = json.Get(i).Get("uid").GetString();

                infoList.Add(FacebookFriendInfo.Create(name, imageUrl, uid));
                BJDebug.LogCG(this,string.Format("uid:{0},name:{1}",uid,name));
                uids.Add(uid);
            }
            // Lookups start only after the whole list is parsed, because a cached uid calls
            // GetUIDFinish right away, and infoList.Count must already be final at that point.
            for (int i = 0; i < uids.Count; i++)
            {
                GetUIDByAccount(uids[i]);
            }
        }

        private void GetUIDByAccount(string thirdUID)
        {
            if (facebookPlayerDic.ContainsKey(thirdUID))
            {
                GetUIDFinish();
            }
            else
            {
                // The lambda captures thirdUID, so the response is stored under the Facebook uid
                // it was requested for.
                SocketNetCommand cmd = new SocketNetCommand((short)NetProtocol.ON_GET_UID_BY_ACCOUNTTYPE, (json) => { GetUIDSuccess(thirdUID, json); }, GetUIDFail);
                cmd.AddField("account", thirdUID);
                cmd.AddField("accountType", (int)AccountType.fbAccountType);
                SocketManager.GetInstance().SendToLoad(cmd);
            }
            
        }

        private void GetUIDSuccess(string thirdUID,JsonValue json)
        {
            BJDebug.LogCG(this, JsonUtility.ToString(json));
            // This local holds the game uid from the response, not the field set by SetInfo. An
            // empty uid is not cached, so that friend is looked up again the next time.
            string myUid = json.Get("uid").GetString();
            if (!string.IsNullOrEmpty(myUid))
            {
                PlayerAreaInfo info = new PlayerAreaInfo();
                info.Load(myUid, json.Get("areaList"));
                facebookPlayerDic[thirdUID] = info;
            }
            GetUIDFinish();
        }

        /// <summary>
        /// A failed lookup still counts as done, so the batch can finish.
        /// </summary>
        private void GetUIDFail(JsonValue json)
        {
            GetUIDFinish();
        }

        private void GetUIDFinish()
        {
            checkTimes++;
            // For example, with 3 friends the broadcast happens on the third completion, whichever
            // way each lookup ended.
            if (checkTimes < infoList.Count)
            {
                return;
            }
            
            List<FacebookFriendInfo> list = new List<FacebookFriendInfo>();
            for (int i = 0, max = infoList.Count; i < max; i++)
            {
                // Only friends with a cached game account whose area matches are passed on.
                if (facebookPlayerDic.ContainsKey(infoList[i].Uid))
                {
                    if (facebookPlayerDic[infoList[i].Uid].IsSameArea)
                    {
                        infoList[i].LoginID = facebookPlayerDic[infoList[i].Uid].UID;
                        list.Add(infoList[i]);
                    }
                }
            }
            infoList.Clear();
            EventNotificationCenter.GetInstance().Broadcast<List<FacebookFriendInfo>>("get_uid_finish_thid", list);
        }

        public void ShowReward(RewardInfo info)
        {
            RewardListController.Create(info, RewardTitleType.Bind);
        }

        public void SetInfo(string id, string headUrl)
        {
            myUid = id;
            myImageUrl = headUrl;
        }

        /// <summary>
        /// Does nothing until SetInfo has given an image URL.
        /// </summary>
        private void OnLogin()
        {
            if (!string.IsNullOrEmpty(myImageUrl))
            {
                PlayerIconManager.Instance.DownLoadFbIcon(myImageUrl, OnDownload);
            }
        }

        private void OnDownload(Texture tex)
        {
            // A new GUID in "N" format (32 hex digits) gives every download its own file name.
            string iconStr = System.Guid.NewGuid().ToString("N") + ".png";
            PicFileOper.SaveIcon(iconStr, (tex as Texture2D).EncodeToPNG());
            PlayerInfo.GetInstance().SetIcon(iconStr);

            PlayerIconManager.Instance.curIconStr = iconStr;
            PicUpload.Instance.UploadFile(PicFileOper.GetFileFullName(iconStr), GlobalFormat.GetUploadUrl(iconStr), PlayerIconManager.Instance.OnSetIcon);
        }

        /// <summary>
        /// Removes the same three listeners the constructor added, including this handler itself.
        /// </summary>
        private void Clear()
        {
            EventNotificationCenter.GetInstance().RemoveListener("facebook_login", OnLogin);
            EventNotificationCenter.GetInstance().RemoveListener<RewardInfo>("facebook_first_bind", ShowReward);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }
    }
}
