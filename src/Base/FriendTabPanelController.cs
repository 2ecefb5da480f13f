/*
 * Runs a friends panel with five tabs, Friend, Attent, Fans, Recommend and Facebook, each pairing
 * a toggle with a grid in windowDic. ExecuteBtn switches tabs, and OnChange reloads the current
 * tab's list, resizes its grid and fills the title counters. Each grid's item callback then binds
 * a row by index from friendInfoList or facebookFriendList, so the list must be set before Resize.
 * The panel follows Facebook login state and FriendManager changes through listeners, and
 * OnDestroy removes each one it added. Row callbacks send flowers, add friends, visit, or open a
 * private chat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class FriendTabPanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "FriendTabPanel";
        /// <summary>
        /// The tab shown now; ExecuteBtn ignores a request for this same tab.
        /// </summary>
        private FriendType mFriendType;
        /// <summary>
        /// Rows for the current non-Facebook tab. Every non-Facebook item callback indexes into it.
        /// </summary>
        private List<FriendInfo> friendInfoList;
        /// <summary>
        /// Filled by the Facebook friend notification and null until the first one arrives.
        /// </summary>
        private List<FacebookFriendInfo> facebookFriendList;
        /// <summary>
        /// Maps each tab type to its toggle and grid. ExecuteBtn switches views only for types
        /// present here.
        /// </summary>
        private Dictionary<FriendType, FriendWindow> windowDic = new Dictionary<FriendType, FriendWindow>();
        private UIToggle friendTAB;
        private UIToggle concernedTAB;
        private UIToggle fansTAB;
        private UIToggle recommendTAB;
        private UIToggle facebookTAB;
        private UIGridEx friendGrid;
        private UIGridEx concernedGrid;
        private UIGridEx fansGrid;
        private UIGridEx recommendGrid;
        private UIGridEx facebookGrid;
        private UITable infoTable;
        private UITable titleTable;
        private UILabel titleName;
        private UILabel titleNum;
        private UITable flowerTable;
        private UILabel flowerName;
        private UISprite flowerSpr;
        private UILabel flowerNum;
        private UIInput input;
        private UIButton addBtn;
        private UILabel facebookLabel;
        private GameObject facebookLinkObj;
        private GameObject facebookInvitationObj;
        public FriendTabPanelController(LSharpBehavior lsb) : base(lsb)
        {
            infoTable = mBehavior.GetTabel("InfoTable");
            titleTable = mBehavior.GetTabel("TitleTable");
            titleName = mBehavior.GetLabel("TitleName");
            titleNum = mBehavior.GetLabel("TitleNum");
            // The counters start hidden, and OnChange shows only those the current tab uses.
            titleNum.enabled = false;
            flowerTable = mBehavior.GetTabel("FlowerTable");
            flowerName = mBehavior.GetLabel("FlowerName");
            flowerSpr = mBehavior.GetSprite("FlowerSpr");
            flowerNum = mBehavior.GetLabel("FlowerNum");

            flowerName.enabled = flowerSpr.enabled = flowerNum.enabled = false;
            flowerName.text = LanguageTool.GetText(LanguageFriendKeys.friend_remain_flower);

            friendTAB = mBehavior.GetToggle("TAB_Friend");
            concernedTAB = mBehavior.GetToggle("TAB_Concerned");
            fansTAB = mBehavior.GetToggle("TAB_Fans");
            recommendTAB = mBehavior.GetToggle("TAB_Recommend");
            facebookTAB = mBehavior.GetToggle("TAB_Facebook");

            friendGrid = mBehavior.GetCtrl("Window_Friend_Grid").GetComponent<UIGridEx>();
            friendGrid.onInitializeItem = OnInitFriendItem;
            concernedGrid = mBehavior.GetCtrl("Window_Concerned_Grid").GetComponent<UIGridEx>();
            concernedGrid.onInitializeItem = OnInitConcernedItem;
            fansGrid = mBehavior.GetCtrl("Window_Fans_Grid").GetComponent<UIGridEx>();
            fansGrid.onInitializeItem = OnInitFansItem;
            recommendGrid = mBehavior.GetCtrl("Window_Recommend_Grid").GetComponent<UIGridEx>();
            recommendGrid.onInitializeItem = OnInitRecommendItem;
            facebookGrid = mBehavior.GetCtrl("Window_Facebook_Grid").GetComponent<UIGridEx>();
            facebookGrid.onInitializeItem = OnInitFacebookItem;

            windowDic.Add(FriendType.Friend, new FriendWindow(friendTAB, friendGrid));
            windowDic.Add(FriendType.Attent, new FriendWindow(concernedTAB, concernedGrid));
            windowDic.Add(FriendType.Fans, new FriendWindow(fansTAB, fansGrid));
            windowDic.Add(FriendType.Recommend, new FriendWindow(recommendTAB, recommendGrid));
            windowDic.Add(FriendType.Facebook, new FriendWindow(facebookTAB, facebookGrid));

            input = mBehavior.GetUIInput("AddInput");
            addBtn = mBehavior.GetBtn("AddBtn");
            UILabel deleteLabel = mBehavior.GetLabel("AddLabel");
            deleteLabel.text = LanguageTool.GetText(LanguageFriendKeys.friend_add);
            UIHelper.SetGreenBtnLabel(deleteLabel);
            mBehavior.GetLabel("AddInputLabel").text = LanguageTool.GetText(LanguageFriendKeys.friend_input_id);
            UIHelper.SetDeepGray(mBehavior.GetLabel("AddInputLabel"));

            EventDelegate.Add(friendTAB.GetComponent<UIButton>().onClick, () =>
            {
                ExecuteBtn(FriendType.Friend);
            });
            EventDelegate.Add(concernedTAB.GetComponent<UIButton>().onClick, () =>
            {
                ExecuteBtn(FriendType.Attent);
            });
            EventDelegate.Add(fansTAB.GetComponent<UIButton>().onClick, () =>
            {
                ExecuteBtn(FriendType.Fans);
            });
            EventDelegate.Add(recommendTAB.GetComponent<UIButton>().onClick, () =>
            {
                ExecuteBtn(FriendType.Recommend);
            });
            EventDelegate.Add(facebookTAB.GetComponent<UIButton>().onClick, () =>
            {
                ExecuteBtn(FriendType.Facebook);
            });
            EventDelegate.Add(addBtn.onClick, OnAddClick);

            // The panel opens on Fans when FriendManager reports an active notice and no guide is
            // running, and on Friend otherwise.
            if(FriendManager.Instance.IsNotifyActive()
                && !GuideController.Instance.IsGuiding())
            {
                ExecuteBtn(FriendType.Fans);
            }
            else
            {
                ExecuteBtn(FriendType.Friend);
            }

            // From here on, every FriendManager change reloads the current tab.
            FriendManager.Instance.onChange += OnChange;

            facebookLabel = mBehavior.GetLabel("FacebookText");
            facebookLinkObj = mBehavior.GetCtrl("FacebookLinkBtn");
            facebookInvitationObj = mBehavior.GetCtrl("FacebookInvitationBtn");

            mBehavior.GetLabel("FacebookLink").text = LanguageTool.GetText("facebook_link");
            mBehavior.GetLabel("FacebookInvitation").text = LanguageTool.GetText("facebook_invitation");

            EventDelegate.Add(mBehavior.GetBtn("FacebookItem").onClick, OnFacebookClick);
            // Sets the Facebook row once to match the login state. The login and logout
            // notifications below keep it current.
            RefreshFacebookItem();

            EventNotificationCenter.GetInstance().AddListener("facebook_login", RefreshFacebookItem);
            EventNotificationCenter.GetInstance().AddListener("facebook_logout", RefreshFacebookItem);
            EventNotificationCenter.GetInstance().AddListener<List<FacebookFriendInfo>>("get_uid_finish_thid", RefreshFacebookFriend);
        }

        #region 创建

        public static void Create()
        {
            AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        }

        #endregion 创建

        private void OnFacebookClick()
        {
            // When logged in, a click opens the invite panel; otherwise it starts a Facebook
            // login.
            if(MobileSDK.IsFbLoggedIn())
            {
                FriendInvitePanelController.Create();
            }
            else
            {
                MobileSDK.FbLogin();
            }
        }

        private void RefreshFacebookItem()
        {
            bool isLogIn = MobileSDK.IsFbLoggedIn();
            if(isLogIn)
            {
                facebookLabel.text = LanguageTool.GetText("facebook_invitation_start");
                // When logged in, it also requests the player's Facebook friends.
                MobileSDK.GetMyFbPlayFriends();
            }
            else
            {
                // When logged out, the label shows the link reward read from game config.
                int num = GameConfigValuesManager.Instance.GetIntValue("FacebookLinkReward");
                facebookLabel.text = LanguageTool.GetText("facebook_link_get", num);
            }
            facebookLinkObj.SetActive(!isLogIn);
            facebookInvitationObj.SetActive(isLogIn);
        }

        public void ExecuteBtn(FriendType type)
        {
            if(mFriendType != type)
            {
                mFriendType = type;
                // Every counter is hidden first, and OnChange turns back on only those the new tab
                // uses.
                titleNum.enabled = flowerSpr.enabled = flowerNum.enabled = flowerName.enabled = false;
                // Only a type found in windowDic reloads its grid and checks its toggle.
                if(windowDic.ContainsKey(type))
                {
                    OnChange();
                    windowDic[mFriendType].Toggle.Set(true);
                }
                if(mFriendType == FriendType.Recommend)
                {
                    // Recommend asks FriendManager to fetch recommendations every time that tab is
                    // entered.
                    FriendManager.Instance.OnFetchRecommend();
                }
                // The tables are repositioned after the counters' visibility changes, so the
                // layout closes the gaps.
                titleTable.Reposition();
                flowerTable.Reposition();
                infoTable.Reposition();
            }
        }

        private void OnChange()
        {
            // Non-Facebook tabs fetch the list for the tab's int value, then clear and rebuild
            // their grid to its count.
            if(mFriendType != FriendType.Facebook)
            {
                friendInfoList = FriendManager.Instance.GetFriendListByType((int)mFriendType);
                windowDic[mFriendType].GridEx.ClearItem();
                windowDic[mFriendType].GridEx.Resize(friendInfoList.Count);
            }
            else
            {
                // The Facebook tab rebuilds only when a nonempty list is cached; otherwise its
                // grid keeps the items it had.
                if(facebookFriendList != null && facebookFriendList.Count > 0)
                {
                    windowDic[mFriendType].GridEx.ClearItem();
                    windowDic[mFriendType].GridEx.Resize(facebookFriendList.Count);
                }
            }

            titleName.text = GlobalFormat.FriendTypeName((int)mFriendType);

            if(mFriendType == FriendType.Friend)
            {
                titleNum.enabled = true;
                // NPC entries are not counted. For example, 12 entries with 2 NPCs and a max of 50
                // show "10/50".
                int count = friendInfoList.Count - FriendManager.Instance.GetNpcCount();
                titleNum.text = string.Format("{0}/{1}", count, FriendManager.Instance.FriendMax);
                flowerName.enabled = flowerNum.enabled = flowerSpr.enabled = true;
                // The Friend tab also shows the number of flowers left in the knapsack.
                flowerNum.text = KnapsackManager.Instance.GetItemNum((int)BaseKnapsackType.Flower).ToString();
            }
            else if(mFriendType == FriendType.Attent)
            {
                titleNum.enabled = true;
                // Attent and Fans show the plain list count against their own max. Recommend and
                // Facebook leave the counter hidden.
                titleNum.text = string.Format("{0}/{1}", friendInfoList.Count, FriendManager.Instance.AttentMax);
            }
            else if(mFriendType == FriendType.Fans)
            {
                titleNum.enabled = true;
                titleNum.text = string.Format("{0}/{1}", friendInfoList.Count, FriendManager.Instance.FansMax);
            }
            else
            {
            }
        }

        private void RefreshFacebookFriend(List<FacebookFriendInfo> infoList)
        {
            // The list is cached even when another tab is open, so a later switch to Facebook can
            // use it.
            facebookFriendList = infoList;
            if(mFriendType == FriendType.Facebook)
            {
                windowDic[mFriendType].GridEx.ClearItem();
                windowDic[mFriendType].GridEx.Resize(facebookFriendList.Count);
            }
        }

        private void OnInitFriendItem(GameObject go, int index)
        {
            FriendItem item = go.GetLSharp<FriendItem>();
            // Friend rows get giving and icon callbacks, Attent rows only icon, Fans rows add and
            // icon, Recommend rows only add, and Facebook rows only visit.
            item.Set(friendInfoList[index], FriendType.Friend);
            item.onGiving = OnGiving;
            item.onIconClick = OnIconClick;
        }

        private void OnInitConcernedItem(GameObject go, int index)
        {
            FriendItem item = go.GetLSharp<FriendItem>();
            item.Set(friendInfoList[index], FriendType.Attent);
            item.onIconClick = OnIconClick;
        }

        private void OnInitFansItem(GameObject go, int index)
        {
            FriendItem item = go.GetLSharp<FriendItem>();
            item.Set(friendInfoList[index], FriendType.Fans);
            item.onAdd = OnFansAdd;
            item.onIconClick = OnIconClick;
        }

        private void OnInitRecommendItem(GameObject go, int index)
        {
            FriendItem item = go.GetLSharp<FriendItem>();
            item.Set(friendInfoList[index], FriendType.Recommend);
            item.onAdd = OnRecommendAdd;
        }

        private void OnInitFacebookItem(GameObject go, int index)
        {
            FriendItem item = go.GetLSharp<FriendItem>();
            item.Set(facebookFriendList[index]);
            item.onVisit = OnFacebookVisit;
        }

        private void OnGiving(string friendId, FriendItem friendItem)
        {
            // A flower is sent only when at least one is owned; otherwise a short tip appears. The
            // reply goes to OnGivingFlower along with the row that sent it.
            if(KnapsackManager.Instance.GetItemNum((int)BaseKnapsackType.Flower) > 0)
            {
                FriendManager.Instance.SendGiveFlower(friendId, (json) =>
                {
                    OnGivingFlower(friendItem, json);
                });
            }
            else
            {
                WeakTipController.Create(LanguageTool.GetText(LanguageFriendKeys.friend_flower_not_enough));
            }
        }

        private void OnIconClick(FriendInfo info, Vector3 worldPos)
        {
            // Opens a button popup at the icon's world position, and its private-chat action goes
            // to OnPrivateChat.
            FriendIconBtnController controller = FriendIconBtnController.Create(info, worldPos, null);
            controller.onPrivateChat = OnPrivateChat;
        }

        private void OnGivingFlower(FriendItem friendItem, JsonValue json)
        {
            // The flower count is refreshed only if the Friend tab is still shown when the reply
            // arrives. The row always shows the reward parsed from the reply.
            if(mFriendType == FriendType.Friend)
            {
                flowerNum.text = KnapsackManager.Instance.GetItemNum((int)BaseKnapsackType.Flower).ToString();
                titleTable.Reposition();
                flowerTable.Reposition();
                infoTable.Reposition();
            }
            friendItem.ShowFlower(RuleInfo<RewardInfo>.Create(json));
        }

        private void OnFansAdd(string friendId)
        {
            // Both add paths check CheckAddFriend first, and on failure each shows its own tip.
            if(FriendManager.Instance.CheckAddFriend())
            {
                FriendManager.Instance.AddFriendRequest(friendId, (int)AddType.Fans);
            }
            else
            {
                WeakTipController.Create(LanguageTool.GetText(LanguageFriendKeys.friend_fans_max));
            }
        }

        private void OnRecommendAdd(string friendId)
        {
            if(FriendManager.Instance.CheckAddFriend())
            {
                FriendManager.Instance.AddFriendRequest(friendId, (int)AddType.Recommend);
            }
            else
            {
                WeakTipController.Create(LanguageTool.GetText(LanguageFriendKeys.friend_max));
            }
        }

        private void OnFacebookVisit(string loginId)
        {
            FriendManager.Instance.VisitRequest(loginId, true);
        }

        private void OnAddClick()
        {
            // Empty input does nothing; otherwise the typed text is sent as the id to add.
            if(!string.IsNullOrEmpty(input.value))
            {
                FriendManager.Instance.AddFriendRequest(input.value, (int)AddType.Search);
            }
        }

        private void OnPrivateChat(FriendInfo info)
        {
            // Ends this panel's UI component before the private chat opens.
            mBehavior.GetComponent<UIComponent>().End();
            ChatController.GoPrivateChat(info);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // FriendManager may already be gone at teardown, hence the check. Each notification
            // listener is removed with the same name and handler it was added with.
            if(FriendManager.Instance != null)
            {
                FriendManager.Instance.onChange -= OnChange;
            }
            EventNotificationCenter.GetInstance().RemoveListener("facebook_login", RefreshFacebookItem);
            EventNotificationCenter.GetInstance().RemoveListener("facebook_logout", RefreshFacebookItem);
            EventNotificationCenter.GetInstance().RemoveListener<List<FacebookFriendInfo>>("get_uid_finish_thid", RefreshFacebookFriend);
        }

        /// <summary>
        /// Pairs a tab toggle with its grid. Reading it from windowDic copies the struct, but both
        /// fields are references, so calls through the copy reach the same toggle and grid.
        /// </summary>
        public struct FriendWindow
        {
            public UIToggle Toggle;
            public UIGridEx GridEx;

            public FriendWindow(UIToggle toggle, UIGridEx gridEx)
            {
                Toggle = toggle;
                GridEx = gridEx;
            }
        }
    }
}
