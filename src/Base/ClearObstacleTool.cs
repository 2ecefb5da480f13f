/*
 * Drives one shared panel for clearing an obstacle. The panel is built from an asset on first
 * access and placed under the main UI's mid panel. Open binds it to an obstacle and its cost item,
 * registers it with the building tools controller and hooks camera drag to Close. Dragging the
 * resource icon and releasing it closes the panel. The isClosed flag makes Close do its work only
 * once after each Open, and OnDestroy clears the static instance so the next access builds a new
 * panel.
 */
using UnityEngine;
using Basic;

namespace Base
{
    public class ClearObstacleTool : LMonoBehaviour, IBuildingTool
    {
        private const string GUI_PATH = "ClearObstaclePanel";
        private static ClearObstacleTool instance;
        private KnapsackItemController resItem;
        private Vector3 resIconPos;
        private UIDragDropItemListener dragListener;
        /// <summary>
        /// Starts true, so calling Close before any Open returns early.
        /// </summary>
        bool isClosed = true;
        public ClearObstacleTool(LSharpBehavior behavior)
            : base(behavior)
        {
            GameObject resObj = mBehavior.GetCtrl("ClearObstacle_Res");
            resItem = resObj.GetLSharp<KnapsackItemController>();
            // The icon's starting local position is saved so Open can put an icon moved by an
            // earlier drag back in place.
            resIconPos = resItem.icon.transform.localPosition;
            dragListener = UIDragDropItemListener.Get(resItem.icon.gameObject);
            dragListener.interactable = true;
            dragListener.startDragging += OnStartDrag;
            dragListener.onDragDropRelease += OnDragDropRelease;
        }

        public static ClearObstacleTool Instance
        {
            get
            {
                if (instance == null)
                {
                    Create();
                }
                return instance;
            }
        }
        private static void Create()
        {
            GameObject itemObj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(itemObj, MainUIController.Instance.midPanel.gameObject);
            instance = itemObj.GetLSharp<ClearObstacleTool>();
        }
        public Obstacle Reg
        {
            get;
            private set;
        }


        public override void OnDestroy()
        {
            instance = null;
            base.OnDestroy();
        }
        public void Open(Obstacle obs,KnapsackItem costItem)
        {
            isClosed = false;
            gameObject.SetActive(true);
            resItem.icon.transform.localPosition = resIconPos;
            resItem.RefreshCost(costItem);
            Reg = obs;
            FollowTarget.Add(Reg.TopAnchor, gameObject);
            BuildingToolsController.Instance.Add(this);
            MultiTouch.Instance.cameraMove.AddDragEventHandler(Close);
            MainUIController.Instance.ReviseDropRoot(true);
        }
        public void Close()
        {
            if (isClosed)
            {
                return;
            }
            isClosed = true;
            if (MainUIController.Instance != null)
            {
                MainUIController.Instance.ReviseDropRoot(false);
            }
            Reg = null;
            gameObject.SetActive(false);
        }
        public void StopDrag()
        {
            // Stops the icon drag before closing, so no drag stays active on the hidden panel.
            dragListener.StopDragging(resItem.gameObject);
            Close();
        }
        void OnStartDrag()
        {
            // Camera drag-move stays disabled until OnDragDropRelease turns it back on.
            MultiTouch.Instance.cameraMove.DisableDragMove();
        }
        void OnDragDropRelease(GameObject ob)
        {
            dragListener.StopDragging(resItem.gameObject);
            MultiTouch.Instance.cameraMove.EnableDragMove();
            Close();
        }
    }
}
