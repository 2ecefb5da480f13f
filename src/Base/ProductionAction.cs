using UnityEngine;

namespace Base
{
    /// <summary>
    /// Shows a production building's work on its model. By default the model plays the animation
    /// named after the state ("idle", "busy", "finish"; a full queue is busy too).
    /// </summary>
    public abstract class ProductionAction
    {
        protected ProductionBuildingData data;

        /// <summary>
        /// Binds a new action to data and shows the current state at once.
        /// </summary>
        public static ProductionAction Add<T>(ProductionBuildingData data) where T : ProductionAction, new()
        {
            T action = new T();
            action.data = data;
            data.onChange += action.OnStateChange;
            action.OnStateChange(ProductionState.None, data.CurrentState);
            return action;
        }

        /// <summary>
        /// Called on every state assignment, also when the state stays the same.
        /// </summary>
        protected virtual void OnStateChange(ProductionState pre, ProductionState cur)
        {
            if (pre != cur)
            {
                data.build.PlayLoopAnimation(cur == ProductionState.Full ? "busy" : cur.ToString().ToLower());
            }
        }

        public virtual void OnGrow(int resId, int phase)
        {
        }
    }

    public class FactoryAction : ProductionAction
    {
    }

    public class AnimalAction : ProductionAction
    {
    }

    /// <summary>
    /// A field shows the crop model "res_{resId}_{phase}": phase 0 unripe, 1 half ripe, 2 ripe.
    /// An empty field shows none.
    /// </summary>
    public class FieldAction : ProductionAction
    {
        private GameObject crop;
        private string cropName;

        protected override void OnStateChange(ProductionState pre, ProductionState cur)
        {
            if (data.CollectQueue.Count > 0)
            {
                OnGrow(data.CollectQueue.Peek().resID, 2);
            }
            else if (data.ProduceQueue.Count > 0)
            {
                OnGrow(data.ProduceQueue.Peek().resID, ((FarmBuildingData)data).GetGrowPhase());
            }
            else
            {
                SetCrop(null);
            }
        }

        public override void OnGrow(int resId, int phase)
        {
            SetCrop(string.Format("res_{0}_{1}", resId, phase));
        }

        private void SetCrop(string name)
        {
            if (name == cropName)
            {
                return;
            }
            if (crop != null)
            {
                Object.Destroy(crop);
            }
            cropName = name;
            crop = name == null ? null : AssetBundleLoad.Instance.CreateGameObject(name);
            if (crop != null)
            {
                UIHelper.ResetTransform(crop, data.build.Model, true);
            }
        }
    }
}
