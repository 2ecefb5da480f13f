using UnityEngine;

namespace Base
{
    /// <summary>
    /// Particle effects on a building's model; BuildingDefinition.BindingEffect picks the kind.
    /// Effects are named after the building's config id, e.g. "2005_busy".
    /// </summary>
    public abstract class BuildingEffect
    {
        protected Building build;

        protected BuildingEffect(Building build)
        {
            this.build = build;
        }

        /// <summary>
        /// Called whenever the model starts an animation.
        /// </summary>
        public virtual void PlayEffect(string animName)
        {
        }

        /// <summary>
        /// Puts the named effect under parent; returns null when the building has no such effect.
        /// </summary>
        protected GameObject Create(string name, Transform parent, float lifeTime)
        {
            if (!ioo.resourceManager.ContainsRes(name, ".prefab"))
            {
                return null;
            }
            return EffectHelper.Create(name, parent, lifeTime);
        }
    }

    /// <summary>
    /// Each animation of a production building shows its own effect, e.g. "2005_idle", in place
    /// of the previous one.
    /// </summary>
    public class ProductionEffect : BuildingEffect
    {
        private GameObject current;

        public ProductionEffect(Building build) : base(build)
        {
        }

        public override void PlayEffect(string animName)
        {
            if (current != null)
            {
                Object.Destroy(current);
            }
            current = Create(string.Format("{0}_{1}", build.config.Id, animName), build.Model.transform, 0f);
        }
    }

    public class ActiveBuildEffect : BuildingEffect
    {
        public ActiveBuildEffect(Building build) : base(build)
        {
        }

        public void PlayClickEffect()
        {
            Create(string.Format("{0}_click", build.config.Id), build.Model.transform, 2f);
        }
    }

    /// <summary>
    /// The flying effect follows the ship model while it flies.
    /// </summary>
    public class AirShipEffect : BuildingEffect
    {
        private GameObject fly;

        public AirShipEffect(Building build) : base(build)
        {
        }

        public void Show(AirShipState state)
        {
            if (state == AirShipState.Fly && fly == null)
            {
                fly = Create(string.Format("{0}_feixing", build.config.Id), build.Model.transform.Find("model_ani"), 0f);
            }
            else if (state != AirShipState.Fly && fly != null)
            {
                Object.Destroy(fly);
            }
        }
    }

    /// <summary>
    /// Shows the construction effect at the port while a ship is being built.
    /// </summary>
    public class TradePortEffect : BuildingEffect
    {
        private GameObject createShip;

        public TradePortEffect(Building build) : base(build)
        {
        }

        public void ShowCreateShipEffect()
        {
            if (createShip == null)
            {
                createShip = Create("build_effect", build.Model.transform, 0f);
            }
        }

        public void HideCreateShipEffect()
        {
            if (createShip != null)
            {
                Object.Destroy(createShip);
            }
        }
    }

    /// <summary>
    /// Work effects hang under one transform and are removed when the role stops working.
    /// </summary>
    public class RoleEffect : BuildingEffect
    {
        private Transform workTrans;

        public RoleEffect(Building build) : base(build)
        {
        }

        public Transform GetWorkTrans()
        {
            if (workTrans == null)
            {
                GameObject go = new GameObject("work_effect");
                UIHelper.ResetTransform(go, build.Model, true);
                workTrans = go.transform;
            }
            return workTrans;
        }

        public void Show(RoleState state)
        {
            if (state != RoleState.Work && workTrans != null)
            {
                NGUITools.DestroyChildren(workTrans);
            }
        }
    }

    public class WarehouseEffect : BuildingEffect
    {
        public WarehouseEffect(Building build) : base(build)
        {
        }

        public void ShowLevelUp()
        {
            Create("cangku_shengji", build.Model.transform, 3f);
        }
    }
}
