/*
 * Drives a leaderboard panel with five categories. RankPanelController wires one button per
 * category and asks the server for a category's list the first time it is picked. It caches that
 * list by category and refills an endless list, the player's own rank and the player's value row
 * from the cache. RankNumController shows ranks 1 to 3 as sprites and higher ranks as formatted
 * text. RankValueController shows only the child object for the active category, with its value.
 * The broadcast button captures the screen and hands the image to a share panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class RankNumController : LMonoBehaviour
    {
        protected UISprite numIcon;
        protected UILabel numLabel;

        public RankNumController(LSharpBehavior behavior) 
            : base(behavior)
        {
            numIcon = mBehavior.GetSprite("RankNum_Spr");
            numLabel = mBehavior.GetLabel("RankNum_Label");
        }

        /// <summary>
        /// Values above 3 show the localized text, so 5 renders through the rank_value format.
        /// Values of 3 or less, including zero or negatives, switch to the sprite: 2 becomes the
        /// sprite name "rank_2".
        /// </summary>
        public virtual void Set(int value)
        {
            if (value > 3)
            {
                numIcon.gameObject.SetActive(false);
                numLabel.gameObject.SetActive(true);
                numLabel.text = string.Format(LanguageTool.GetText(LanguageRankKeys.rank_value), value);
            }
            else
            {
                numIcon.gameObject.SetActive(true);
                numLabel.gameObject.SetActive(false);
                numIcon.spriteName = string.Format("rank_{0}", value);
            }
        }
    }

    public class RankPanelController : LMonoBehaviour
    {
        /// <summary>
        /// Set by the constructor and cleared in OnDestroy, so it only points at a live panel.
        /// </summary>
        public static RankPanelController Instance { get; private set; }
        private const string GUI_PATH = "RankPanel";
        private const string FILE_FORMAT = "share_{0}.png";
    
        public static void Create()
        {
            AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        }
    
        public RankType CurRankType { get; private set; }
        private UIGrid itemParent;

        private PlayerIconController iconCtrl;
        private GameObject levelObj;
        private PlayerRankNumController numCtrl;
        private RankValueController valueCtrl;

        /// <summary>
        /// Cache of server rank lists by category. An entry is added once per category and never
        /// refreshed while the panel lives.
        /// </summary>
        private Dictionary<RankType, List<RankInfo>> typeToList = new Dictionary<RankType, List<RankInfo>>();
    
        public RankPanelController(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;

            itemParent = mBehavior.GetGrid("RankGrid");

            iconCtrl = PlayerIconController.Create(mBehavior.GetCtrl("Player_IconAnchor"), null);

            levelObj = mBehavior.GetCtrl("Player_Level");
            numCtrl = mBehavior.GetCtrl("Player_RankNum").GetLSharp<PlayerRankNumController>();
            valueCtrl = mBehavior.GetCtrl("Player_RankValue").GetLSharp<RankValueController>();

            EventDelegate.Add(mBehavior.GetBtn("BtnLevel").onClick, () => {
                OnTypeBtnClick(RankType.Level);
            });

            EventDelegate.Add(mBehavior.GetBtn("BtnDev").onClick, () => {
                OnTypeBtnClick(RankType.Dev);
            });

            EventDelegate.Add(mBehavior.GetBtn("BtnAch").onClick, () => {
                OnTypeBtnClick(RankType.Ach);
            });

            EventDelegate.Add(mBehavior.GetBtn("BtnEnv").onClick, () => {
                OnTypeBtnClick(RankType.Env);
            });

            EventDelegate.Add(mBehavior.GetBtn("BtnFlower").onClick, () => {
                OnTypeBtnClick(RankType.Flower);
            });

            iconCtrl.Set(PlayerInfo.GetInstance().GetGpId(), PlayerInfo.GetInstance().GetIcon());
            mBehavior.GetLabel("Player_Level_Label").text = PlayerLevelManager.Instance.currentLevel.ToString();
            mBehavior.GetLabel("Player_Name").text = PlayerInfo.GetInstance().GetName();

            // Runs the level button's click delegates so the category is chosen through the same
            // path a real click takes.
            EventDelegate.Execute(mBehavior.GetBtn("BtnLevel").onClick);

            mBehavior.GetLabel("Title").text = LanguageTool.GetText(LanguageRankKeys.rank_title);
            mBehavior.GetLabel("BroadcastBtn_Label").text = LanguageTool.GetText(LanguageRankKeys.rank_broadcast);
            EventDelegate.Add(mBehavior.GetBtn("BroadcastBtn").onClick, OnBroadcast);
        }

        private void OnBroadcast()
        {
            if (CaptureScreen.Instance != null)
            {
                // A fresh hex GUID is used as the file name on every broadcast, so repeated
                // captures do not share a name.
                CaptureScreen.Instance.Capture(CaptureScreenCallback, Guid.NewGuid().ToString("N") + ".jpg");
            }
        }

        private void CaptureScreenCallback(Texture2D tex, string file)
        {
            FriendSharePanelController.Create(tex,LanguageTool.GetText("facebook_share_rank"), file);
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Called by the endless list for each visible row. The index points into the cached list
        /// of the current category, so that list must exist before the list is initialised.
        /// </summary>
        private void OnInitializeItem(GameObject obj, int index)
        {
            obj.GetLSharp<RankInfoController>().Set(typeToList[CurRankType][index]);
        }

        private void OnTypeBtnClick(RankType type)
        {
            // Clicking the category that is already shown does nothing.
            if (CurRankType == type)
            {
                return;
            }

            CurRankType = type;
            if (typeToList.ContainsKey(CurRankType))
            {
                RefreshRank();
            }
            else
            {
                RequestRank();
            }
        }

        private void RequestRank()
        {
            // Keeps the requested category in a local because CurRankType can change before the
            // reply arrives.
            RankType type = CurRankType;
            SocketNetCommand reqCMD = new SocketNetCommand(21911, (json) => {
                JsonValue listJson = json.Get("rankList");
        
                // A second reply for the same category is dropped, because Dictionary.Add would
                // throw on the duplicate key.
                if (typeToList.ContainsKey(type))
                {
                    return;
                }
                typeToList.Add(type, new List<RankInfo>());
                for (int i = 0; i < listJson.GetLength(); i++)
                {
                    // Rank numbers come from the position in the server list: index 0 becomes rank
                    // 1.
                    RankInfo rank = new RankInfo(i + 1, listJson.Get(i));
                    typeToList[type].Add(rank);
                }
                // A reply for a category the user has already left is only cached, not drawn.
                if (CurRankType == type)
                {
                    RefreshRank();
                }
            }, null);
            reqCMD.AddField("type", (int)type);
            SocketManager.GetInstance().Send(reqCMD);
        }

        private void RefreshRank()
        {
            PlayerIconManager.Instance.ClearCtrlList();
            UIEndlessList list = itemParent.GetComponent<UIEndlessList>();
            list.Init(OnInitializeItem, typeToList[CurRankType].Count);

            // 999 is the fallback when the player's id is not in the list. Because it is above 3,
            // it is shown as text.
            int myRank = 999;
            string gpID = PlayerInfo.GetInstance().GetGpId();
            foreach (RankInfo info in typeToList[CurRankType])
            {
                if (!gpID.Equals(info.GpID))
                {
                    continue;
                }
                myRank = info.RankNum;
                break;
            }
            numCtrl.Set(myRank);
            // The level object is hidden on the level tab, since the value row already shows the
            // level there.
            levelObj.SetActive(CurRankType != RankType.Level);

            // The player's own value comes from local managers, not from the server list. Each
            // category maps to a different source, and an unmatched type leaves 0.
            int value = 0;
            if (CurRankType == RankType.Level)
            {
                value = PlayerLevelManager.Instance.currentLevel;
            }
            else if (CurRankType == RankType.Dev)
            {
                value = EnvManager.Instance.Develop;
            }
            else if (CurRankType == RankType.Ach)
            {
                value = KnapsackManager.Instance.GetItemNum(100009);
            }
            else if (CurRankType == RankType.Env)
            {
                value = EnvManager.Instance.EnvResult;
            }
            else if (CurRankType == RankType.Flower)
            {
                value = KnapsackManager.Instance.GetItemNum(100011);
            }
            valueCtrl.Set(CurRankType, value);
        }
    }

    /// <summary>
    /// Shows the value widget for one rank category at a time.
    /// </summary>
    public class RankValueController : LMonoBehaviour
    {
        Dictionary<RankType, GameObject> typeToObj = new Dictionary<RankType, GameObject>();
        public RankValueController(LSharpBehavior behavior)
            : base(behavior)
        {
            typeToObj.Add(RankType.Level, mBehavior.GetCtrl("Level"));
            typeToObj.Add(RankType.Ach, mBehavior.GetCtrl("Ach"));
            typeToObj.Add(RankType.Env, mBehavior.GetCtrl("Env"));
            typeToObj.Add(RankType.Dev, mBehavior.GetCtrl("Dev"));
            typeToObj.Add(RankType.Flower, mBehavior.GetCtrl("Flower"));
        }

        /// <summary>
        /// Every mapped object except the one for type is deactivated. A type missing from the map
        /// throws at the lookup below.
        /// </summary>
        public void Set(RankType type, int value)
        {
            foreach (RankType t in typeToObj.Keys)
            {
                typeToObj[t].SetActive(t == type);
            }

            UILabel label = UIHelper.FindChildDeep(typeToObj[type], "ValueLabel").GetComponent<UILabel>();
            // Level values go through a localized format string; the other categories show the
            // plain number.
            if (type == RankType.Level)
            {
                label.text = string.Format(LanguageTool.GetText(LanguageRankKeys.rank_level_format), value);
            }
            else
            {
                label.text = value.ToString ();
            }
        }
    }
}
