/*
 * Builds and fills the airship challenge panel for another player's base. The constructor finds
 * the widgets and clones islands past the seventh so the map has one island per challenge. It also
 * places progress markers along a star bar, using the drop configs of type 2. Create loads the
 * prefab and calls Refresh, which stores the building data and places a ChallengeItem on each
 * island up to the current challenge. Depending on the challenge state, Refresh then centres the
 * map, lists the boxes, shows a role model and fills the star bar. Clicking a box that is not
 * loaded and needs help runs a cost check and sends a loading request through the building, tagged
 * with the visited player's id.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class AirShipVisitPanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "AirShipVisitPanel";
        
        /// <summary>
        /// Set only by Refresh, and read by the box, star and role methods, so Refresh must run
        /// before any of them.
        /// </summary>
        private AirShipBuildingData data;
        
        private UIButton deliverBtn;
        private UILabel deliverLabel;
        
        private GameObject frontObj;
        private UISprite barSpr;
        /// <summary>
        /// Full bar width captured once; OnStarChange shrinks the sprite's width, so later fills
        /// and marker positions use this value instead.
        /// </summary>
        private int barWidth;
        private UILabel starLabel;
        private GameObject mapTouchObj;

        /// <summary>
        /// Denominator for both the bar fill and the marker positions: the largest worth among drop
        /// configs of type 2.
        /// </summary>
        private int starMax;

        private AirShipStartPanelController ctrl;

        public AirShipVisitPanelController(LSharpBehavior behavior): base(behavior)
        {
            boxGrid = mBehavior.GetGrid("Info_Front_Top_Box_Grid");
            curtainTrans = mBehavior.GetCtrl("Info_Front_Top_Box_Curtain").transform;
            frontObj = mBehavior.GetCtrl("Info_Front_Panel");
            barSpr = mBehavior.GetSprite("Info_Front_SuperBar");
            barWidth = barSpr.width;
            starLabel = mBehavior.GetLabel("Info_Front_Reward_Label");

            deliverBtn = mBehavior.GetBtn("Info_Front_DeliverBtn");
            deliverLabel = mBehavior.GetLabel("Info_Front_DeliverLabel");
            
            GameObject island7 = mBehavior.GetCtrl("Island7");
            mapTouchObj = mBehavior.GetCtrl("Info_Back_Panel_Touch");
            roleObj = mBehavior.GetCtrl("RoleTrans");

            // Horizontal step between columns of six islands, measured from Island1 to Island7 in
            // the prefab.
            float width = island7.transform.localPosition.x - mBehavior.GetCtrl("Island1").transform.localPosition.x;

            GameObject islandObj;
            GameObject island = null;

            // Islands 1–7 exist in the prefab; each later island copies one of Island1–Island6 and
            // shifts it right by whole columns. For i=7, index 8 drops to 2 with colIndex 1, so
            // Island8 is Island2 moved one width right. For i=12, index 13 drops to 1 with
            // colIndex 2.
            for (int i = 7, max = ChallengeManager.Instance.MaxTimes; i < max; i++)
            {
                int index = i + 1;
                int colIndex = 0;
                while (index > 6)
                {
                    index -= 6;
                    colIndex++;
                }

                islandObj = mBehavior.GetCtrl(string.Format("Island{0}", index));
                // Instantiates the source island as a sibling under the same parent, then renames
                // it so GetIsland can find it by its number.
                island = NGUITools.AddChild(islandObj.transform.parent.gameObject, islandObj);
                island.name = string.Format("Island{0}", i + 1);
                // The source island's position is copied onto the clone before the column offset
                // is added.
                island.transform.localPosition = islandObj.transform.localPosition;
                island.transform.localPosition += new Vector3(width * colIndex, 0f);
            }

            // Runs after the clones are added, so the recorded hierarchy includes them.
            mBehavior.RecordUI(island.transform.parent);

            starMax = DropManager.Instance.GetWorthMaxByType(2);

            GameObject item = mBehavior.GetCtrl("AirShipProgressItem");
            GameObject itemObj = null;
            List<DropConfig> configs = DropManager.Instance.GetConfigsByType(2);
            AirShipProgressItem progressItem = null;
            // The last config reuses a marker already in the prefab; every earlier one gets a
            // fresh marker on the bar.
            for (int i = 0, max = configs.Count; i < max; i++)
            {
                if (i == max - 1)
                {
                    itemObj = mBehavior.GetCtrl("Info_Front_AirShipProgressItem");
                }
                else
                {
                    itemObj = NGUITools.AddChild(barSpr.gameObject, item);
                    itemObj.SetActive(true);
                    // x = barWidth * WorthMin / starMax with a float cast, so there is no integer
                    // truncation: width 400, WorthMin 30, starMax 120 gives x = 100.
                    itemObj.transform.localPosition = new Vector3((float)barWidth * configs[i].WorthMin / starMax, 0f);
                }
                
                progressItem = itemObj.GetLSharp<AirShipProgressItem>();
                progressItem.Set(i, configs[i]);

                // The list order matches the index i passed to Set.
                progressItemList.Add(progressItem);
            }

            deliverLabel.text = LanguageTool.GetText(LanguageAirShipKeys.airship_deliver);
            UIHelper.SetYellowBtnLabel(deliverLabel);
        }

        public static void Create(AirShipBuildingData cityhallData)
        {
            var game_object = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            game_object.GetLSharp<AirShipVisitPanelController>().Refresh(cityhallData);
        }

        /// <summary>
        /// Challenge ids are 1-based: challenges 1..CurrentChallenge get an item on the island of
        /// the same number. A challenge with no data is logged and skipped.
        /// </summary>
        public void Refresh(AirShipBuildingData cityhallData)
        {
            data = cityhallData;
            
            mBehavior.GetLabel("BG_Top_Anim_Title").text = data.build.config.Name;
            
            ChallengeItem item = null;
            GameObject itemObj = null;
            AirShipBuildingData.ChallengeData challengeData = null;

            for (int i = 0, max = data.CurrentChallenge; i < max; i++)
            {
                challengeData = data.GetChallengeDataByID(i + 1);
                if (challengeData != null)
                {
                    itemObj = GetIsland(i + 1);
                    item = ChallengeItem.Create(itemObj, i + 1, challengeData);
                    item.transform.localPosition = GetPos(itemObj, challengeData.Pos);
                    challengeItemList.Add(item);
                }
                else
                {
                    BJDebug.LogCR(this, string.Format("challengeData is null,id:{0}", i + 1));
                }
            }

            // The deliver button and label are disabled on every path through this method.
            deliverBtn.isEnabled = deliverLabel.enabled = false;

            // Three cases. With no challenge, only the star bar updates. With a started challenge,
            // the map centres, the boxes and role appear, and the bar updates. Otherwise the map
            // touch area is hidden and the bar is left as is.
            if (data.CurrentChallenge <= 0)
            {
                OnStarChange(data.StarCount);
            }
            else if (data.IsStart())
            {
                CenterOn(data.CurrentChallenge);
                CreateBoxItem();
                CreateRoleObj(data.GetChallengeDataByID(data.CurrentChallenge).HeadID);
                OnStarChange(data.StarCount);
            }
            else
            {
                mapTouchObj.SetActive(false);
            }
        }

        /// <summary>
        /// Challenges 1–3 need no scrolling. With an onFinish callback, it is called at once for
        /// those challenges, or attached to the spring motion returned by the item's CenterOn.
        /// </summary>
        private void CenterOn(int index, SpringPanel.OnFinished onFinish = null)
        {
            if (index > 3)
            {
                var result = challengeItemList[index - 1].CenterOn(Vector3.zero);
                if (result != null && onFinish != null)
                {
                    result.onFinished = onFinish;
                }
            }
            else if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// The island's RecordVe3 holds the item positions, picked by the challenge's Pos value.
        /// </summary>
        private Vector3 GetPos(GameObject island, int index)
        {
            return island.GetComponent<RecordVe3>().GetPos(index);
        }

        private GameObject GetIsland(int index)
        {
            return mBehavior.GetCtrl(string.Format("Island{0}", index));
        }

        private UIGrid boxGrid;

        /// <summary>
        /// Old boxes are destroyed first so repeated calls do not stack. The grid is repositioned
        /// once, after all boxes are added.
        /// </summary>
        private void CreateBoxItem()
        {
            NGUITools.DestroyChildren(boxGrid.transform);

            AirShipBuildingData.ChallengeData challengeData = data.GetChallengeDataByID(data.CurrentChallenge);

            IEnumerable<AirShipBuildingData.BoxData> boxList = challengeData.GetAllBox();
            ChallengeBoxItem item;
            foreach (var box in boxList)
            {
                item = ChallengeBoxItem.Create(boxGrid.gameObject, box);
                item.onClick = OnBoxClick;
            }

            boxGrid.Reposition();
        }

        private Transform curtainTrans;

        /// <summary>
        /// Boxes already loaded are ignored, and only boxes that need help go further.
        /// </summary>
        private void OnBoxClick(int id, Transform anchor, RewardInfo reward)
        {   
            if (data.GetBoxById(id).IsLoad)
            {
                return;
            }

            AirShipBuildingData.BoxData boxData = data.GetBoxById(id);
            if (boxData.NeedHelp)
            {
                // The delegate passed to CostCheck also sends the request. When CostCheck returns
                // true, the request is sent right away below.
                bool success = RewardManager.Instance.CostCheck(RuleInfo<CostInfo>.Create(boxData.Item), true, delegate ()
                {
                    SendLoadingBox(id);
                });

                if (success)
                {
                    SendLoadingBox(id);
                }
            }
        }

        /// <summary>
        /// Fill ratio example: count 30, starMax 120 gives v = 0.25, and barWidth 400 gives a width
        /// of 100. With zero stars the sprite is hidden instead of being sized to 0.
        /// </summary>
        private void OnStarChange(int count)
        {
            starLabel.text = count.ToString();
            float v = (float)count / starMax;

            barSpr.enabled = v > float.Epsilon;

            if (barSpr.enabled)
            {
                barSpr.width = Mathf.FloorToInt(barWidth * v);
            }

            // Markers are refreshed with the same count shown on the label.
            RefreshProgressItem(count);
        }

        private void RefreshProgressItem()
        {
            RefreshProgressItem(data.StarCount);
        }

        /// <summary>
        /// Each marker receives the star count and the whole building data.
        /// </summary>
        private void RefreshProgressItem(int count)
        {
            for (int i = 0, max = progressItemList.Count; i < max; i++)
            {
                progressItemList[i].Refresh(count, data);
            }
        }

        private List<ChallengeItem> challengeItemList = new List<ChallengeItem>();
        private List<AirShipProgressItem> progressItemList = new List<AirShipProgressItem>();

        /// <summary>
        /// Passes the building, the current challenge, the box id and the visited player's GpId to
        /// the building's AirShipBuilding logic.
        /// </summary>
        private void SendLoadingBox(int boxId)
        {
            (data.build.bd as AirShipBuilding).SendLoadingBox(data.build, data.CurrentChallenge, boxId, FriendManager.Instance.BaseVisitInfo.GpId);
        }

        private GameObject roleObj;
        private UIRoleController roleCtrl;

        /// <summary>
        /// The role controller is created once from roleObj and reused on later calls.
        /// </summary>
        private void CreateRoleObj(int roleId)
        {
			roleId = 4005;
            if (roleCtrl == null)
            {
                roleCtrl = UIRoleController.GetModelCtrl(roleObj);
            }

            roleCtrl.Init(roleId);
            // The first animation, "finish", loops; a click on the model advances to the next
            // entry in the list.
            roleCtrl.animList = new List<string>()
            {
                "finish",
                "idle"
            };
            roleCtrl.PlayLoopAnim(roleCtrl.animList[0]);
            roleCtrl.onClickFinish = roleCtrl.PlayNextAnim;
            // After the first call, roleObj refers to the controller's own game object.
            roleObj = roleCtrl.gameObject;
        }
    }
}
