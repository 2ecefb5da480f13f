/*
 * Floating tool strip shown beside a building that is being placed or moved, with confirm, rotate,
 * cancel and collect buttons. Show binds the target building and the click handlers, then ShowBtn
 * picks the visible buttons from the building's ID and the placement controller's EnableStatus. An
 * ID of 0 is treated as a building still to be created, and any other ID as a building that
 * already exists. Check sends a create or move request through BuildingManager, Cancel discards or
 * rolls back the building, and Collect sends a collect command. Hide closes the strip and may
 * reopen the create panel.
 */
using UnityEngine;

namespace Base
{
    public class CheckTools : LMonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Set in the constructor and cleared in OnDestroy.
        /// </summary>
        public static CheckTools Instance;

        private UIButton mCheckToolsRotate;
        private UIButton mCheckToolsCheck;
        private UIButton mCheckToolsCancel;
        private UIButton mCheckToolsRollback;
        private UIGrid mGrid;
        /// <summary>
        /// Building being edited. Show sets it and every button handler reads it, so Show must run
        /// before any button is clicked.
        /// </summary>
        private Building targetBuild;

        #endregion Fields

        #region Constructors

        public CheckTools(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            // The strip starts hidden, and Show makes it visible.
            gameObject.SetActive(false);

            mCheckToolsRotate = mBehavior.GetBtn("CheckToolsRotate");
            mCheckToolsCheck = mBehavior.GetBtn("CheckToolsCheck");//对话框“确认”按钮:打勾
            mCheckToolsCancel = mBehavior.GetBtn("CheckToolsCancel");
            mCheckToolsRollback = mBehavior.GetBtn("CheckToolsRollback");
            // Cancel and rollback stay hidden until ShowBtn evaluates a target building.
            mCheckToolsCancel.gameObject.SetActive(false);
            mCheckToolsRollback.gameObject.SetActive(false);
            mGrid = mBehavior.GetGrid("CheckGrid");
            mGrid.Reposition();
        }

        #endregion Constructors

        #region Methods

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        /// <summary>
        /// 打开检查工具，并确定所调整的建筑
        /// </summary>
        public void Show(Building build)
        {
            gameObject.SetActive(true);
            targetBuild = build;
            // Handlers are attached here rather than in the constructor, so no button acts before
            // a target building is set.
            EventDelegate.Add(mCheckToolsCheck.onClick, Check);
            EventDelegate.Add(mCheckToolsRotate.onClick, Rotate);
            EventDelegate.Add(mCheckToolsCancel.onClick, Cancel);
            EventDelegate.Add(mCheckToolsRollback.onClick, Collect);

            ShowBtn();
        }

        public void ShowBtn()
        {
            // Confirm shows only when placement is valid. Cancel shows for a new building (ID 0)
            // or whenever placement is invalid. Collect shows only for an existing building whose
            // config allows it. For example, an existing building with ID 5 dragged onto a blocked
            // spot shows rotate (if allowed) and cancel, but not confirm.
            mCheckToolsRotate.gameObject.SetActive(targetBuild.config.CanRotate);
            mCheckToolsCheck.gameObject.SetActive(BuildPlateController.Instance.EnableStatus);
            mCheckToolsCancel.gameObject.SetActive(targetBuild.ID == 0 || !BuildPlateController.Instance.EnableStatus);
            mCheckToolsRollback.gameObject.SetActive(targetBuild.ID != 0 && targetBuild.config.CanCollect);
            gameObject.SetActive(true);
            // Re-lays out the grid after the visibility changes above.
            mGrid.Reposition();
        }

        /// <summary>
        /// 发送检查
        /// </summary>
        private void Check()
        {
            // ID 0 sends a Create request; any other ID is handled as a move.
            if (targetBuild.ID == 0) //建造请求
            {
                if (BuildPlateController.Instance.EnableStatus)
                {
                    BuildingManager.Instance.BuildRequest(BuildOperateType.Create, targetBuild
                        , targetBuild.AddSuccess, targetBuild.AddFail);
                }
                else
                {
                    // When the spot is invalid, nothing is sent and the building shows a placement
                    // error instead.
                    targetBuild.TipsPlaceError();
                }
            }
            else //移动
            {
                // A move request goes out only if the simulated position differs from the stored
                // data position. In both cases the building then leaves its selected state below.
                if (targetBuild.simObject.Position != targetBuild.data.Position)
                {
                    BuildingManager.Instance.BuildRequest(BuildOperateType.Move, targetBuild
                        , targetBuild.MoveSucess, targetBuild.MoveFail);
                }
                targetBuild.ShowSmog();
                targetBuild.OnRelease(null);//鼠标放开时取消建筑选中状态
                MultiTouch.Instance.FreeReg();
            }
        }

        private void Rotate()
        {
            AudioManager.Instance.PlaySound("build_rotate");
            targetBuild.Rotate();
            // Rotates the building and the placement plate together, so the plate's footprint
            // stays in step with the building.
            BuildPlateController.Instance.Rotate();
        }

        /// <summary>
        /// 相关逻辑取消
        /// </summary>
        private void Cancel()
        {
            // A new building is discarded outright. An existing one leaves edit mode and is rolled
            // back to its stored state.
            if (targetBuild.ID == 0)
            {
                targetBuild.DestryBuild();
            }
            else
            {
                targetBuild.OnEditorStatus(false);
                targetBuild.RollBack();
            }

            Hide();
            // Re-enables map tapping once the edit ends.
            MultiTouch.Instance.CanTap = true;
        }

        private void Collect()
        {
            // Command 21008 carries the building ID, and targetBuild.Collect handles the response.
            SocketNetCommand send = new SocketNetCommand((short)21008, targetBuild.Collect);
            send.AddField("buildId", targetBuild.ID);
            SocketDelayManager.Instance.SendDelay(send, false);

            MultiTouch.Instance.CanTap = true;
        }

        /// <summary>
        /// 关闭工具，并关闭创建面板
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);

            // The create panel comes back only when no live building is targeted, meaning none is
            // set or its Behavior is gone. During a guide, the panel's UIComponent is ended
            // instead.
            if (targetBuild == null || targetBuild.Behavior == null)
            {
                if (CreateBuildingPanelController.Instance != null)
                {
                    if (!GuideController.Instance.IsGuiding())
                    {
                        CreateBuildingPanelController.Instance.SetActive(true);
                    }
                    else
                    {
                        CreateBuildingPanelController.Instance.GetComponent<UIComponent>().End();
                    }
                }
            }
        }

        #endregion Methods
    }
}
