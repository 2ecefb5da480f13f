/*
 * Fills a build-menu card for one building config and lets a click place that building on the map.
 * Refresh reads the owned count, the level limit and the collect count, then chooses one of three
 * states: gray with no unlock text, normal with a cost or collect line, or gray with the next
 * unlock level. It stores the config, the cost info and a createEnable flag. The click handler and
 * the cost grid's item callback read these later, so Refresh must run before either. Create takes
 * a map position from the camera ray or, during a matching guide task, from the guide.
 */
using UnityEngine;
using Basic;

namespace Base
{
    public class BuildingCardItem : LMonoBehaviour
    {
        private GameObject normalObj;
        private UISprite buildSpr;
        private UILabel buildName;
        private UILabel countLabel;

        private UITable detailTable;
        private UITable effectTable;
        private UISprite effectIcon;
        private UILabel effectName;
        private UILabel effectNum;
        private UILabel buildDetail;

        private UIGridEx costGrid;
        private UILabel collectLabel;

        private GameObject grayObj;
        private UISprite buildSprGray;
        private UILabel buildNameGray;
        private UILabel buildDetailGray;
        private UILabel buildOpen;

        private BuildingConfig buildConfig;
        private CostInfo costInfo;

        private int bCount;
        private int bMax;
        private int bCollect;

        /// <summary>
        /// Set by Refresh and true only in the normal state. OnIconBtnClick does nothing while it
        /// is false.
        /// </summary>
        private bool createEnable;

        /// <summary>
        /// Local icon positions: rolePos is used for configs whose Type is 4, and buildPos for
        /// every other type.
        /// </summary>
        private Vector3 buildPos = new Vector3(-1, 35, 0);
        private Vector3 rolePos = new Vector3(-1, 51, 0);

        public BuildingCardItem(LSharpBehavior behavior) : base(behavior)
        {
            normalObj = mBehavior.GetCtrl("BCI_Normal");
            buildSpr = mBehavior.GetSprite("BCI_Icon");
            buildName = mBehavior.GetLabel("BCI_Name");
            countLabel = mBehavior.GetLabel("BCI_Count");

            detailTable = mBehavior.GetTabel("BCI_Detail_Table");
            effectTable = mBehavior.GetTabel("BCI_Effect");
            effectIcon = mBehavior.GetSprite("BCI_Effect_Icon");
            effectName = mBehavior.GetLabel("BCI_Effect_Name");
            effectNum = mBehavior.GetLabel("BCI_Effect_Num");
            buildDetail = mBehavior.GetLabel("BCI_Detail");

            costGrid = mBehavior.GetChildComponent<UIGridEx>("BCI_CostGrid");
            costGrid.itemPrefab.GetLSharp<KnapsackItemController>().normalColor = ColorType.BrownOutline;
            // Each cost item is filled by OnInitializeCostItem, which indexes the costInfo that
            // Refresh stored.
            costGrid.onInitializeItem = OnInitializeCostItem;
            collectLabel = mBehavior.GetLabel("BCI_Collect");

            grayObj = mBehavior.GetCtrl("BCI_Gray");
            buildSprGray = mBehavior.GetSprite("BCI_Icon_Gray");
            buildNameGray = mBehavior.GetLabel("BCI_Name_Gray");
            buildDetailGray = mBehavior.GetLabel("BCI_Detail_Gray");
            buildOpen = mBehavior.GetLabel("BCI_Open_Gray");

            EventDelegate.Add(gameObject.GetComponent<UIButton>().onClick, OnIconBtnClick);
        }

        public void Refresh(BuildingConfig config)
        {
            // A null config returns at once and leaves the card and the stored buildConfig as they
            // were.
            if (config == null) return;

            buildConfig = config;

            // The effect row is shown only if Environment or Develop is positive. Only positive
            // values fill it, so a negative-only config hides the row.
            var showEffect = buildConfig.Environment > 0 || buildConfig.Develop > 0;
			effectTable.gameObject.SetActive(showEffect);

            // When both values are positive, Environment wins and Develop is not shown. Only
            // positive values reach Mathf.Abs here, so Environment 5 shows "+5".
            if (buildConfig.Environment > 0)
            {
                effectIcon.spriteName = "leaf_env";
                effectName.text = LanguageManager.GetInstance().GetText("env_value");
                effectNum.text = string.Format("+{0}", Mathf.Abs(buildConfig.Environment));
            }
            else if (buildConfig.Develop > 0)
            {
                effectIcon.spriteName = "leaf_develop";
                effectName.text = LanguageManager.GetInstance().GetText("develop_value");
                effectNum.text = string.Format("+{0}", Mathf.Abs(buildConfig.Develop));
            }

			bCount = BuildingManager.Instance.GetBuildingsByConfigId(buildConfig.Id).Count;
            // bMax is this config's limit at the player's current level. The count label treats
            // 999 or more, and zero or less, as no limit and shows only the count.
            bMax = PlayerLevelManager.Instance.currentConfig.GetBuildLimitCountById(buildConfig.Id);

            //收获
            bCollect = BuildingManager.Instance.GetCollectNumByConfigId(buildConfig.Id);

            // A zero collect count with HideIfZero set shows the gray card with empty unlock text,
            // even when bCount is still below bMax.
            if (bCollect == 0 && buildConfig.HideIfZero == true)
            {
                createEnable = false;
                normalObj.SetActive(false);
                grayObj.SetActive(true);

                buildSprGray.spriteName = buildConfig.PerformId.ToString();
                buildSprGray.transform.localPosition = (buildConfig.Type == 4 ? rolePos : buildPos);
                buildSprGray.MakePixelPerfect();
                buildNameGray.text = config.Name;
                buildDetailGray.text = GlobalFormat.BuildingDetail(config.Id);
                buildOpen.text = string.Empty;
            }
            else if (bCount < bMax || bCollect > 0)
            {
                // Normal state: another building fits under the limit (for example bCount 2 and
                // bMax 3), or at least one is waiting to be collected even though the limit is
                // reached.
                createEnable = true;
                normalObj.SetActive(true);
                grayObj.SetActive(false);

                buildSpr.spriteName = buildConfig.PerformId.ToString();
                buildSpr.transform.localPosition = (buildConfig.Type == 4 ? rolePos : buildPos);
                buildSpr.MakePixelPerfect();
                buildName.text = config.Name;
                if (bMax < 999 && bMax > 0)
                {
                    // For example, bCount 2 with bMax 3 shows "2/3", while bMax 999 shows just
                    // "2".
                    countLabel.text = string.Format("{0}/{1}", bCount, bMax);
                }
                else
                {
                    countLabel.text = bCount.ToString();
                }
                buildDetail.text = GlobalFormat.BuildingDetail(config.Id);

                // cCount is the same collect number as bCollect. A nonzero value shows the
                // formatted collect text in place of the cost grid.
                var cCount = BuildingManager.Instance.GetCollectNumByConfigId(buildConfig.Id);

                costGrid.gameObject.SetActive(cCount == 0);
                collectLabel.gameObject.SetActive(cCount != 0);

                if (cCount != 0)
                {
                    costGrid.gameObject.SetActive(false);
                    collectLabel.gameObject.SetActive(true);
                    collectLabel.text = string.Format(LanguageManager.GetInstance().GetText(LanguageKey.collectformat.ToString()), cCount);
                }
                else
                {
                    costGrid.gameObject.SetActive(true);
                    collectLabel.gameObject.SetActive(false);

                    // The cost is looked up for the next building, so with two owned this asks for
                    // the cost of number 3.
                    costInfo = buildConfig.GetCostInfoByNum(bCount + 1);

                    // A missing cost info sizes the grid to zero, so no cost item callback indexes
                    // into it.
                    costGrid.Resize(costInfo == null ? 0 : costInfo.GetItems().Count);
                    costGrid.GetComponent<UITable>().Reposition();
                }
            }
            else
            {
                // Gray because the limit is reached and nothing is waiting to be collected, so the
                // card shows the next unlock level.
                createEnable = false;
                normalObj.SetActive(false);
                grayObj.SetActive(true);

                buildSprGray.spriteName = buildConfig.PerformId.ToString();
                buildSprGray.transform.localPosition = (buildConfig.Type == 4 ? rolePos : buildPos);
                buildSprGray.MakePixelPerfect();

                buildNameGray.text = config.Name;
                buildDetailGray.text = GlobalFormat.BuildingDetail(config.Id);

                var openLevel = PlayerLevelManager.Instance.GetNextBuildOpenLevel(config.Id);
                // An unlock level of zero or less leaves the text empty.
                buildOpen.text = openLevel <= 0 ? string.Empty : string.Format(LanguageManager.GetInstance().GetText("building_next_open_level"), openLevel);
            }

            // Both tables are repositioned after every active-state change above, so the layout
            // follows what is now visible.
            effectTable.Reposition();
            detailTable.Reposition();
        }

        private void OnIconBtnClick()
        {
            // Clicks on either gray state are ignored.
            if (!createEnable) return;

            Create();
        }

        private void OnIconBtnPress(GameObject obj, bool isPressed)
        {
            if (bCount >= bMax) return;

            Create();
        }

        public void Create()
        {
            // By default the building goes where the camera's center ray lands.
            UnityEngine.Vector3 position = MultiTouch.Instance.cameraMove.RayCenter();
            // During a guide whose current task is to build or rebuild this same config, the guide
            // supplies the position. It is keyed by the task type and the next building number,
            // which is the current count plus one.
            if(GuidePanelController.Instance != null)
            {
                if(GuideManager.Instance.TaskDataNow.conditionType == "build"
                   || GuideManager.Instance.TaskDataNow.conditionType == "rebuild")
                {
                    if(buildConfig.Id == GuideManager.Instance.TaskDataNow.conditionContent.Get("configid").GetInt())
                    {
                        System.Collections.Generic.List<Building> buildingList = BuildingManager.Instance.GetBuildingsByConfigId(GuideManager.Instance.TaskDataNow.conditionContent.Get("configid").GetInt());
                        position = GuideManager.Instance.GetBuildPos(GuideManager.Instance.TaskDataNow.conditionType, buildingList.Count +1);
                    }
                }
            }
            // Asks the factory to create the building for this config and size at the chosen
            // position.
            MapWidgetFactory.Instance.CreateMainThread( buildConfig.Id,  buildConfig.Size, position);
        }

        private void OnInitializeCostItem(GameObject obj, int index)
        {
            var controller = obj.GetLSharp<KnapsackItemController>();
            // Both colors are set on each filled item, not only on the template.
            controller.normalColor = controller.fullColor = ColorType.BrownOutline;
			// Type 4 configs use RefreshCost2, and the others clear the format and use
			// RefreshCost. Both index costInfo's items with the grid index, so the index must stay
			// below the count passed to Resize.
			if(this.buildConfig.Type == 4)
			{
				controller.RefreshCost2(costInfo.GetItems()[index]);
			}
			else
			{
                controller.format = string.Empty;
                controller.RefreshCost(costInfo.GetItems()[index]);
            }
		}
	}
}
