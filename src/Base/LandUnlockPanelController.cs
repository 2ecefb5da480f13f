/*
 * Runs the popup that either offers to unlock a land area, showing its cost and shortfall, or
 * explains why the area is still locked. The two static Open methods create the panel from its
 * asset the first time and reuse that instance later. Each open fills one of the two views, pins
 * the panel to an anchor object on the map and plays the open animation. A camera drag closes the
 * panel. Confirming calls the callback given to OpenUnlock and then closes.
 */
using UnityEngine;
using System;

namespace Base
{
    public class LandUnlockPanelController : LMonoBehaviour, IBuildingTool
    {
        const string GUI_PATH = "LandUnlockPanel";
        public static LandUnlockPanelController Instance;

        private GameObject unlockObj;
        private UIButton unlockBtn;
        private UILabel unlockDesc;
        /// <summary>
        /// Callback set only by Unlock. The confirm button lives in the unlock view, so it is only
        /// clickable after Unlock has set this.
        /// </summary>
        private SystemDelegate.VoidDelegate OnUnlockClick;

        private GameObject lockObj;
        private UILabel title;
        private UILabel content;

        /// <summary>
        /// Map object the panel follows. The panel owns it: the next Follow destroys the old anchor
        /// before taking the new one.
        /// </summary>
        private GameObject landAnchor;

        private UIGridEx costGrid;
        private UITable costTable;
        private UILabel lackLabel;
        private GameObject lackObj;
        /// <summary>
        /// Area shown in the unlock view. OnInitializeCostItem reads its cost list.
        /// </summary>
        private AreaConfig areaConfig;

        public LandUnlockPanelController(LSharpBehavior behavior)
            : base(behavior)
        {

            Instance = this;
            unlockObj = mBehavior.GetCtrl("Unlock");
            unlockDesc = mBehavior.GetLabel("Unlock_Desc");
            unlockBtn = mBehavior.GetBtn("Unlock_Btn");
            EventDelegate.Add(unlockBtn.onClick, OnConfirmClick);
            UILabel label = mBehavior.GetLabel("Unlock_Title");
            label.text = LanguageTool.GetText("area_unlock_title");
            UIHelper.SetDarkGreenLabel(label);

            label = mBehavior.GetLabel("Unlock_Label");
            label.text = LanguageTool.GetText("land_unlock_btn_label");
            UIHelper.SetYellowBtnLabel(label);

            lackLabel = mBehavior.GetLabel("LackNumLabel");
            UIHelper.SetYellowBtnLabel(lackLabel);
            lackObj = mBehavior.GetCtrl("LackIcon");

            UIHelper.SetBrownLabel(unlockDesc);
            lockObj = mBehavior.GetCtrl("Lock");
            title = mBehavior.GetLabel("Lock_Title");
            content = mBehavior.GetLabel("Content");

            costGrid = mBehavior.GetChildComponent<UIGridEx>("CostGrid");
            costGrid.onInitializeItem = OnInitializeCostItem;
            costTable = mBehavior.GetTabel("Unlock_Table");

            // Starts hidden. The Open methods show it.
            gameObject.SetActive(false);
        }

        static void Create()
        {
            if(Instance==null)
            {
                GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
                UIHelper.ResetTransform(obj, MainUIController.Instance.midPanel.gameObject, true);
                // The constructor already sets Instance, and this assignment sets it again from
                // the created object. OnDestroy resets it to null, so the next open builds a fresh
                // panel.
                Instance = LSharpHelper.GetLSharp<LandUnlockPanelController>(obj);
            }
        }

        public static void OpenUnlock(GameObject anchorObj, AreaConfig config, SystemDelegate.VoidDelegate onConfirm)
        {
            Create();
            Instance.Unlock(anchorObj, config, onConfirm);
        }

        public static void OpenLockDesc(GameObject anchorObj, AreaConfig config)
        {
            Create();
            Instance.LockDesc(anchorObj, config);
        }

        void OnInitializeCostItem(GameObject obj, int index)
        {
            // Index matches the position in areaConfig.Cost.GetItems(), so areaConfig must be set
            // before the grid builds its items.
            LSharpHelper.GetLSharp<LandUnlockItemController>(obj).Refresh(areaConfig.Cost.GetItems()[index]);
        }

        void Unlock(GameObject anchorObj, AreaConfig config, SystemDelegate.VoidDelegate onConfirm)
        {
            // Stored before costGrid.Resize, so the item callbacks read this area's cost.
            areaConfig = config;
            BuildingToolsController.Instance.Add(this);

            gameObject.SetActive(true);
            unlockObj.SetActive(true);
            lockObj.SetActive(false);

            unlockDesc.text = string.Format(LanguageTool.GetText("unlock_desc"), config.Develop);

            // Sizes the cost grid to one cell per cost item.
            costGrid.Resize(config.Cost.GetItems().Count, false, false);
            OnUnlockClick = onConfirm;
            if (!RewardManager.Instance.CostCheck(config.Cost, false, null))
            {
                // When the player cannot pay, the label shows the shortfall for item 102 taken
                // from the lack cost. Otherwise the shortfall icon and label are hidden.
                CostInfo info = RewardManager.Instance.GetLackCost(config.Cost);
                lackObj.SetActive(true);
                lackLabel.gameObject.SetActive(true);
                lackLabel.text = info.GetItem(102).GetNum().ToString();
            }
            else
            {
                lackObj.SetActive(false);
                lackLabel.gameObject.SetActive(false);
            }
            // Runs after the lack widgets are shown or hidden, so the table lays out only the
            // visible ones.
            costTable.Reposition();

            Follow(anchorObj);
            MultiTouch.Instance.cameraMove.AddDragEventHandler(Close);

            gameObject.GetComponent<NormalOpenAnim>().PlayAnim(null);
        }
        public void LockDesc(GameObject anchorObj, AreaConfig config)
        {
            BuildingToolsController.Instance.Add(this);

            gameObject.SetActive(true);
            unlockObj.SetActive(false);
            lockObj.SetActive(true);

            title.text = string.Format(LanguageTool.GetText("area_lock_title"), config.AreaID);

            // An UnlockLevel above the level cap means the area cannot be unlocked, so the closed
            // text replaces the level requirement.
            if (config.UnlockLevel > PlayerLevelManager.Instance.MAX_LEVEL)
            {
                content.text = LanguageTool.GetText("area_close");
            }
            else
            {
                content.text = string.Format(LanguageTool.GetText("area_lock_content"), config.UnlockLevel);
            }

            Follow(anchorObj);
            MultiTouch.Instance.cameraMove.AddDragEventHandler(Close);

            gameObject.GetComponent<NormalOpenAnim>().PlayAnim(null);
        }

        void Follow(GameObject anchorObj)
        {
            if (landAnchor != null)
            {
                // The previous anchor object is destroyed, not just released.
                GameObject.Destroy(landAnchor);
            }
            landAnchor = anchorObj;
            FollowTarget.Add(landAnchor.transform, gameObject);
            // Moves the camera so the anchor stays on screen, passing a 300 by 250 size.
            MultiTouch.Instance.cameraMove.KeepInScreen(anchorObj.transform, new Vector2(300, 250));
        }

        void OnConfirmClick()
        {
            // Runs the unlock callback before the panel hides.
            OnUnlockClick();
            Close();
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        public void Close()
        {
            if (MainUIController.Instance != null)
            {
                // Resets the drop root when a main UI exists, then hides the panel. The instance
                // stays alive for the next open.
                MainUIController.Instance.ReviseDropRoot(false);
            }
            gameObject.SetActive(false);
        }
    }
}
