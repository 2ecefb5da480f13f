/*
 * Runs one clearable obstacle on the map. The obstacle registers with ObstacleManager when it is
 * built. Reset places it and marks its map nodes as used. SetAreaId links it to its land area and
 * loads its ObstacleInfo. A tap either sends the player to the locked area's controller or opens
 * the clear tool. Dragging while that tool points at this obstacle checks the cost, sends a clear
 * command to the server, and on reply updates area state and currency, plays an effect and
 * destroys the object.
 */
using System;
using System.Collections;

namespace Base
{
    public class Obstacle : MapWidget
    {
        /// <summary>
        /// Set when the server confirms the clear, so later taps do nothing while the removal runs.
        /// </summary>
        private bool isClear = false;
        private int areaId;

        public Obstacle(LSharpBehavior behavior)
            : base(behavior)
        {
			ObstacleManager.Instance.AddObstacle(this);
        }

        public ObstacleInfo data
        {
            get;
            protected set;
        }

        public ObstacleConfig config
        {
            get;
            protected set;
        }

        public override void Reset(MapWidgetInfo info)
        {
            ID = info.Id;
            simObject = gameObject.GetComponent<SimObject>();
            Reset(info.ConfigId, info.Position);
        }

        public override void Reset(int configId, UnityEngine.Vector3 pos)
        {
            // Keeps the first config it gets, so calling Reset again with another configId does
            // not change the config.
            config = config ?? ObstacleManager.Instance.GetConfig(configId);
            simObject.Position = pos;
            // Marks the nodes under the obstacle as used with ID plus 10000. _ClearAnim releases
            // them with -1.
            MapNodeManager.Instance.SetBeUsed(simObject, ID + 10000);
        }

        public void SetAreaId(int id)
        {
            areaId = id;
            // Must run before a clear, because SendClearCommand and _ClearAnim read data.Id and
            // data.ConfigId.
            this.data = LandUnlockManager.Instance.GetAreaConfig(areaId).GetObstacleInfo(ID);
        }

        public override void OnTap(Gesture gesture)
        {
            if (GlobalConfig.isEditorModel)
            {
                return;
            }
            if (isClear)
            {
                return;
            }
            AudioManager.Instance.PlaySound(string.Format("{0}_{1}", GlobalFormat.MapWidgetFormat(MapWidgetType.Obstacle, config.ID), "click"), gameObject, false);

            base.OnTap(gesture);
            // A locked area hands the tap to its area controller. GetController returns null for
            // an area that has no controller registered.
            if (!LandUnlockManager.Instance.IsUnlock(areaId))
            {
                LandUnlockManager.Instance.GetController(areaId).OnTap(null);
                return;
            }
            // Only the first cost item is passed to the clear tool.
            ClearObstacleTool.Instance.Open(this, config.Cost.GetItems()[0]);
        }

        void Clear()
        {
            // If the cost can be paid now, the command is sent at once. Otherwise CostCheck gets
            // SendClearCommand as its callback.
            if (RewardManager.Instance.CostCheck(config.Cost, true, SendClearCommand))
            {
                SendClearCommand();
            }
        }

        void SendClearCommand()
        {
            SocketNetCommand cmd = new SocketNetCommand(21123, (JsonValue json) =>
            {
                // Runs only on the server reply: the area forgets the obstacle, the config reward
                // and cost are applied, and then removal starts.
                LandUnlockManager.Instance.ClearObstacle(areaId, data.Id);
                RewardManager.Instance.ProcessCurrency(config.Reward, config.Cost, null);
                isClear = true;
                mBehavior.StartCoroutine(_ClearAnim());
            });
            cmd.AddField("areaId", areaId);
            cmd.AddField("id", data.Id);
            SocketManager.GetInstance().Send(cmd);
        }

        public IEnumerator _ClearAnim()
        {
            // Config ids 900 to 903 each spawn a matching effect at the model. Any other id skips
            // the effect.
            switch(data.ConfigId)
            {
                case 900:
                    EffectHelper.Create("qingchushumu_effect", Model.transform.position, 2);
                    break;

                case 901:
                    EffectHelper.Create("stone_effect", Model.transform.position, 2);
                    break;

                case 902:
                    EffectHelper.Create("qingchushucong_effect", Model.transform.position, 2);
                    break;

                case 903:
                    EffectHelper.Create("stone_effect", Model.transform.position, 2);
                    break;

            }
            // Frees the map nodes and unregisters from the manager before the object is destroyed.
            MapNodeManager.Instance.SetBeUsed(simObject, -1);
            ObstacleManager.Instance.RemoveObstacle(this);
            UnityEngine.Object.DestroyImmediate(gameObject);
            yield break;
        }

        public override void OnDragging(DragGesture gesture)
        {
            // Reacts only when the open clear tool belongs to this obstacle. The drag is then
            // treated as the clear action.
            if (ClearObstacleTool.Instance != null && ClearObstacleTool.Instance.Reg == this)
            {
                ClearObstacleTool.Instance.StopDrag();
                Clear();
            }
        }

        public override void OnRelease(Gesture gesture)
        {
            BuildingToolsController.Instance.Close(null);
        }

        public override void OnLongPress(Gesture gesture)
        {

        }

        public override void OnDragEnd(DragGesture gesture)
        {

        }
    }
}
