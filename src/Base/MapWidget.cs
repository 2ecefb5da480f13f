/*
 * Base for objects placed on the game map. Each one is built around an LSharpBehavior whose
 * GameObject carries a SimObject, a BoxCollider, a MultiTouchItem and a child named model. The
 * constructor runs Init, which gathers these parts, builds an AnimController for the model's
 * Animation and routes the touch item's tap, long-press, drag and release events into the virtual
 * handlers here. A drag goes through Started, Updated and Ended: the model leaves the SimObject to
 * follow the pointer while the SimObject snaps to grid positions, and it is put back when the drag
 * ends. Dragging needs editorStatus and the object being MultiTouch's registered target, which a
 * tap sets.
 */
using BJFramework;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// 游戏地图对象基类
    /// </summary>
    public abstract class MapWidget : LMonoBehaviour
    {
        public int ID { get; protected set; }
        public Transform TopAnchor { get; protected set; }
        /// <summary>
        /// Set by CreateBottomAnchor, not by Init.
        /// </summary>
        public Transform BottomAnchor;
        /// <summary>
        /// The model's local position at Init; OnDragEnd restores it under the SimObject.
        /// </summary>
        public Vector3 ModelPosition;
        /// <summary>
        /// True from the first Updated drag phase until the drag ends.
        /// </summary>
        public bool mDragging = false;
        public GameObject Model { get; private set; }
        public SimObject simObject { get; protected set; }
        public BoxCollider boxCollider { get; protected set; }
        public MultiTouchItem touchItem { get; protected set; }
        protected AnimController animCtrl { get; private set; }

        protected bool IsOnLongPress = false;
        public bool IsCreate = false;

        /// <summary>
        /// Edit-mode flag: CanBeDrag requires it, and OnDragEnd then lifts the model by
        /// GlobalConfig.EditorPosition.
        /// </summary>
        public bool editorStatus;

        protected MapWidget(LSharpBehavior behavior)
            : base(behavior)
        {
            // Init is virtual and runs from this constructor, so a subclass override runs before
            // the subclass constructor body.
            Init();
        }



        protected virtual void Init()
        {
            simObject = mBehavior.GetComponent<SimObject>();
            boxCollider = mBehavior.GetComponent<BoxCollider>();
            touchItem = mBehavior.GetComponent<MultiTouchItem>();
            // TopAnchor is optional and searched at any depth; it stays null when absent.
            var temp = UIHelper.FindChildDeep(gameObject, "TopAnchor");
            if (temp != null)
            {
                TopAnchor = temp.transform;
            }
            // A child named model must sit directly under this transform; the rest of Init depends
            // on it.
            Model = transform.FindChild("model").gameObject;
            // Searches inactive children too; OnAnimStart receives every clip-start event.
            animCtrl = new AnimController(mBehavior, Model.GetComponentInChildren<Animation>(true), OnAnimStart);

            ModelPosition = Model.transform.localPosition;

            InitEventTrans(touchItem);
        }

        public virtual void CreateBottomAnchor()
        {
            GameObject anchor = NGUITools.AddChild(gameObject);
            BottomAnchor = anchor.transform;
            BottomAnchor.name = "BottomAnchor";
            RefreshBottomPos();
        }

        protected void RefreshBottomPos()
        {
            // Moves the anchor back by half the footprint on x and z, scaled by 0.75, the same
            // factor OnDragging divides by to reach grid coordinates; Size.x = 4 gives -1.5.
            // simObject.Size must be set first.
            BottomAnchor.localPosition = new Vector3(-simObject.Size.x * 0.75f / 2, 0, -simObject.Size.z * 0.75f / 2);
        }

        /// <summary>
        /// 判断是否可交互
        /// </summary>
        /// <returns></returns>
        public virtual bool IsEnable()
        {
            // Not interactive unless a subclass says otherwise.
            return false;
        }

        #region event handle
        /// <summary>
        /// 交互事件注册
        /// </summary>
        public void InitEventTrans(MultiTouchItem item)
        {
            if (item != null)
            {
                // Assigns rather than adds, so any handlers already on the item are replaced.
                item.LongPressEvent = OnLongPress;
                item.OnTapEvent = PreTap;
                item.OnDragEvent = OnDrag;
                item.OnReleased = PreRelease;
            }
        }

        public virtual void PlayClickAnimation(SystemDelegate.VoidDelegate onClickEnd = null)
        {
            if (animCtrl != null)
            {
                animCtrl.PlayClick(onClickEnd);
            }
            else
            {
                if (onClickEnd != null)
                {
                    onClickEnd();
                }
            }
        }

        public void PlayAnimation(string animationName, string loopAnimation = "idle")
        {
            animCtrl.PlaySetAnim(animationName, loopAnimation);
        }

        public void PlayLoopAnimation(string loopAnimationName, SystemDelegate.VoidDelegate OnStart = null, SystemDelegate.VoidDelegate OnCompleted = null)
        {
            // An empty animation name means only the current clip's exit clips and pre_loop play
            // before the loop.
            animCtrl.PlaySetAnim(string.Empty, loopAnimationName, OnStart, OnCompleted);
        }

        public void StopAnimation()
        {
            animCtrl.Stop();
        }

        public virtual void OnAnimStart(string animName, bool loop)
        {

        }

        public void PreTap(Gesture gesture)
        {
            if (GlobalConfig.isVisitModel)//踩一脚模式下，轻触
            {
                OnVisitTap(gesture);
            }
            else//非访问模式
            {
                OnTap(gesture);
            }
        }

        public virtual void OnTap(Gesture gesture)
        {
            // Releases whatever was selected before and makes this object the registered target
            // that CanBeDrag checks.
            MultiTouch.Instance.PreRelease(this.gameObject);
            MultiTouch.Instance.Reg = gameObject;
        }

        public virtual void OnVisitTap(Gesture gesture)
        {
            // In visit mode the object is registered without releasing the previous one.
            MultiTouch.Instance.Reg = gameObject;
        }

        public void PreRelease(Gesture gesture)
        {
            if (!GlobalConfig.isVisitModel)//踩一脚模式下，不触发长按
            {
                OnRelease(gesture);
            }
        }

        /// <summary>
        /// 弹起执行，释放状态
        /// </summary>
        public virtual void OnRelease(Gesture gesture)
        {
        }

        /// <summary>
        /// 拖动开始（可重载）
        /// </summary>
        public virtual void OnDragStart(DragGesture gesture)
        {
            if (CanBeDrag(gesture))
            {
                BuildingManager.Instance.OnDragBuild(false);
                // Its own too, which the manager does not hold before it is placed (a building from
                // its card): the drag's ray must reach the ground. OnDragEnd turns it back on.
                boxCollider.enabled = false;
                CheckTools.Instance.Hide();
                simObject.Alignment = false;
                // The model moves under the SimObject's parent so that snapping simObject.Position
                // during the drag does not carry it; the model follows the pointer on its own.
                Model.transform.parent = simObject.transform.parent;

            }
        }

        /// <summary>
        /// 拖动执行（可重载）
        /// </summary>
        public virtual void OnDragging(DragGesture gesture)
        {
            if (CanBeDrag(gesture))
            {
                mDragging = true;
                MultiTouch.Instance.cameraMove.DisableDragMove(); //不触发屏幕拖动
                MapNodeItem node = MapNodeManager.Instance.GetNodeItemByGesture(gesture);
                ScreenRaycastData rayData = gesture.Raycast;
                Vector3 point = rayData.Hit3D.point;
                // The model is placed at the hit point shifted by a third of the footprint on x
                // and z, at the SimObject's height plus the editor offset.
                Vector3 pos = Vector3.zero;
                // 模型居中
                Model.transform.position = new Vector3(
                    point.x + 1f * simObject.Size.x / 3,
                    simObject.transform.position.y + GlobalConfig.EditorPosition.y,
                    point.z + 1f * simObject.Size.z / 3
                );

                // Over a map node: snap to its build position, raised to the highest build surface
                // under the footprint.
                if (node != null)
                {
                    pos = node.BuildPos;
                    // parent center pos y
                    point.y = pos.y = BuildPlateController.Instance.GetBuildHeightestByPos(pos, simObject.Size);
                    simObject.Position = pos;
                }
                else
                {
                    // Off the node grid: grid coordinates come from the hit point, so x 3.1 gives
                    // floor(3.1 / 0.75) = 4, and height comes from a mesh hit under the mouse,
                    // times 10.
                    Ray ray = MultiTouch.Instance.targetCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit = PhysisUtil.RayCastGetFirstMeshCollider(ray);
                    // parent center pos y
                    pos = new Vector3(Mathf.Floor(point.x / 0.75f), hit.point.y * 10, Mathf.Floor(point.z / 0.75f));
                    simObject.Position = pos;
                }

                //刷新建造位置
                if (BuildPlateController.Instance != null)
                {
                    BuildPlateController.Instance.OnUpdate();
                }

                // Scrolls the camera to keep the object in view; the z buffer is capped at 5 while
                // the bottom padding grows with depth: Size.z 8 gives buffer 5 and padding 70 +
                // 120 = 190.
                float bufferZ = Mathf.Min(5, simObject.Size.z);
                Vector4 padding = new Vector4(60, 45, 60, 70 + 15 * simObject.Size.z);
                MultiTouch.Instance.cameraMove.KeepInScreen(simObject.transform, new Vector2(20 * simObject.Size.x, 20 * bufferZ), padding);
            }
        }

        /// <summary>
        /// 拖动结束
        /// </summary>
        public virtual void OnDragEnd(DragGesture gesture)
        {
            // Runs whether or not the drag was allowed, putting the model back under the
            // SimObject.
            Model.transform.parent = simObject.transform;
            mDragging = false;
            // In edit mode the model keeps the editor lift, camera dragging returns only from the
            // next gesture, and the check tools reappear.
            if (editorStatus)
            {
                Model.transform.localPosition = GlobalConfig.EditorPosition + ModelPosition;
                MultiTouch.Instance.cameraMove.EnableDragMoveNextTime();
                CheckTools.Instance.ShowBtn();
            }
            else
            {
                Model.transform.localPosition = ModelPosition;
                MultiTouch.Instance.cameraMove.EnableDragMove();
            }
            // Only turns the collider on; it stays off when the drag does not apply now.
            boxCollider.enabled |= CanBeDrag(gesture);
            // While a guide panel exists, the manager's drag-build state is not restored here.
            if (GuidePanelController.Instance != null)
                return;
            BuildingManager.Instance.OnDragBuild(true);
        }



        /// <summary>
        /// 长按执行
        /// </summary>
        public virtual void OnLongPress(Gesture gesture)
        {
            BJDebug.LogCR(gameObject.name + " LongPress, ");
        }


        public void OnDrag(Gesture dragGesture)
        {
            // Non-drag gestures, and phases other than Started, Updated and Ended, are ignored.
            DragGesture gesture = dragGesture as DragGesture;
            if (gesture == null)
            {
                return;
            }
            switch (gesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    OnDragStart(gesture);
                    break;
                case ContinuousGesturePhase.Updated:
                    OnDragging(gesture);
                    break;
                case ContinuousGesturePhase.Ended:
                    OnDragEnd(gesture);
                    break;
            }
        }

        public bool CanBeDrag(DragGesture gesture)
        {
            if (mBehavior == null)
            {
                return false;
            }
            // False over UI, outside edit mode, or when another object or none is registered.
            return !UICamera.isOverUI && editorStatus &&
                    MultiTouch.Instance.Reg != null && MultiTouch.Instance.Reg == gameObject;
        }

        #endregion

        /// <summary>
        /// Reset(MapWidgetInfo) fills the widget from a saved record; Reset(int, Vector3) sets up a
        /// new one from a config id and position, as the factory does for placed buildings.
        /// </summary>
        public abstract void Reset(MapWidgetInfo info);

        public abstract void Reset(int configId, Vector3 pos);
    }
}
