/*
 * Base class for per-type building controllers, plus the static registry that maps each building
 * type id to a single controller. Setup creates one host GameObject and attaches one L# behavior
 * per controller name. Each controller is recorded under the typeId its constructor set, and Get
 * then serves lookups by type. The virtual hooks run per Building for lifecycle, input and tips,
 * and OnStart adds the building's environment and development to EnvManager. Each controller
 * listens for three clear events; handling one empties the shared registry and removes that
 * controller's own listeners.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Base
{
    //建筑控制器的基类
    public abstract class BuildingDefinition : LMonoBehaviour
    {
        /// <summary>
        /// This is the registry key. Each subclass constructor must set it before AddDefinition
        /// reads it, otherwise the controller is filed under 0.
        /// </summary>
        protected int typeId;
        public abstract BuildingData OnAwake(Building build, BuildingInfo info);

        protected BuildingDefinition(LSharpBehavior behavior) : base(behavior)
        {
            // Clear is bound to this instance, so each controller adds and later removes its own
            // three listeners.
            EventNotificationCenter.GetInstance().AddListener("player_info_clear",Clear);
            EventNotificationCenter.GetInstance().AddListener("visit_info_clear",Clear);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        /// <summary>
        /// Shared by all controllers, with one entry per type id. Only Setup fills it.
        /// </summary>
        private static Dictionary<int, BuildingDefinition> bdDic = new Dictionary<int, BuildingDefinition>();


        public static void Setup()
        {
            GameObject go = new GameObject("BuildingDefinition");
            AddDefinition(go, "FactoryBuilding");
            AddDefinition(go, "FarmBuilding");
            AddDefinition(go, "DecorationBuilding");
            AddDefinition(go, "WarehouseBuilding");
            AddDefinition(go, "TradePortBuilding");
            AddDefinition(go, "ExchangeBuilding");
            AddDefinition(go, "AirShipBuilding");
            AddDefinition(go, "RoleBuilding");
            AddDefinition(go, "RankBuilding");
            AddDefinition(go, "RoadBuilding");
            AddDefinition(go, "TreeBuilding");
            AddDefinition(go, "ConstrCentreBuilding");
            AddDefinition(go, "ActiveBuilding");
            AddDefinition(go, "TaskBuilding");
            AddDefinition(go, "RecoverBuilding");
            AddDefinition(go, "FestivalBuilding");
        }

        public static BuildingDefinition Get(int type)
        {
            BuildingDefinition bd = null;
            if (bdDic.ContainsKey(type))
            {
                bd = bdDic[type];
            }
            else
            {
                // An unknown type logs an error and returns null. This also happens before Setup
                // has run, or after any Clear.
                BJDebug.LogCR("BuildingDefinition Get(int type) Error,type: " + type);
            }
            return bd;
        }

        //将功能脚本挂到gameobject上
        private static void AddDefinition(GameObject go, string type, bool recordUI = false)
        {
            LSharpBehavior behavior = LSharpHelper.AddLSharp<LSharpBehavior>(go, type, recordUI);
            // The controller is the object the L# script created, and its constructor has already
            // set typeId. A later controller with a typeId already present is ignored, so the
            // earlier entry wins.
            BuildingDefinition bd = (BuildingDefinition)behavior.GetController();
            if (!bdDic.ContainsKey(bd.typeId))
            {
                bdDic.Add(bd.typeId, bd);
            }
        }

        public virtual void OnStart(Building build)
        {
            int env = GetEnvironment(build);
            if (env > 0)
            {
                EnvManager.Instance.AddEnvironment(env);

                // Only a freshly created building shows the floating tip; other buildings add the
                // value without one.
                if (build.JustCreate)
                {
                    HudItemController.Instance.CreateEnvTip(build.transform, true, env);
                }
            }

            int develop = GetDevelop(build);
            if (develop > 0)
            {
                EnvManager.Instance.AddDevelop(develop);
                if (build.JustCreate)
                {

                    HudItemController.Instance.CreateEnvTip(build.transform, false, develop);
                }
            }
        }
        /// <summary>
        /// Subclasses override this and GetDevelop to make the contribution depend on state. A zero
        /// or negative value adds nothing in OnStart.
        /// </summary>
        protected virtual int GetEnvironment(Building build)
        {
            return build.config.Environment;
        }
        protected virtual int GetDevelop(Building build)
        {
            return build.config.Develop;
        }

        public virtual BuildingEffect BindingEffect(Building build)
        {
            return null;
        }

        public virtual BuildingTip AddTip(Building build)
        {
            return null;
        }

        public virtual void OnTap(Building build)
        {
        }

        public virtual void OnVisitTap(Building build)
        {
        }

        public virtual void OnDragging(Building build)
        {
        }

        public virtual void OnRelease(Building build)
        {
            BuildingToolsController.Instance.Close();
        }

        public virtual void Collect(Building build)
        {

        }

        protected virtual void Clear()
        {
            // Empties the registry for every controller, not only this one.
            bdDic.Clear();
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear",Clear);
            EventNotificationCenter.GetInstance().RemoveListener("visit_info_clear", Clear);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        //建筑物快捷接口 防止屏幕左下角菜单占用可点击范围
        public void KeepInScreen(Building build, Vector4 extents)
        {
            MultiTouch.Instance.cameraMove.KeepInScreen(build.TopAnchor, extents);
        }

        public void KeepInScreen(Building build, Vector3 extents)
        {
            MultiTouch.Instance.cameraMove.KeepInScreen(build.TopAnchor, new Vector2(extents.x, extents.y));
        }

        public virtual void OnSetPosition(Building build) { }

        public virtual void OnEditor(Building build) { }
    }
}
