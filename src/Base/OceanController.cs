/*
 * Sets up one ocean's scene and the objects on it. The constructor finds the ship, its start point
 * and the TL/BR corner markers, and attaches a TradeIsland controller to each island child named
 * Island_Trade_<id>. Create loads the Ocean_<type> prefab, parents it under OceanPoint, attaches
 * this controller and calls Init. Init places the ship and spawns the current explore event plus
 * this ocean's pirates and boxes. It then subscribes to OnExploreChange so later events spawn too;
 * OnDestroy removes that subscription. UpdateWorld spawns only pirates and boxes whose IDs this
 * controller has not spawned before.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class OceanController : LMonoBehaviour
    {
        private const string PREFAB_PATH_FORMAT = "Ocean_{0}";
        private const string ISLAND_HEAD = "Island";
        private const string TRADE_ISLAND = "Trade";
        public static OceanController Instance;

        private Vector3 shipStartPos;
        private OceanType oceanType;

        /// <summary>
        /// IDs already spawned by this controller; entries are only added, so each ID is spawned at
        /// most once.
        /// </summary>
        private Dictionary<string, ExplorePirateInfo> pirateDic = new Dictionary<string, ExplorePirateInfo>();
        private Dictionary<string, ExploreBoxInfo> boxDic = new Dictionary<string, ExploreBoxInfo>();

        public GameObject Ship { get; private set; }

        public Vector3 TL { get; private set; }
        public Vector3 BR { get; private set; }

        public OceanController(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            // The ship is found by name anywhere in the scene, not under this ocean.
            Ship = GameObject.Find("Ship");
            // The start point is a world position, while TL and BR below are local positions.
            shipStartPos = transform.Find("ShipTrans").position;
            TL = transform.Find("TL").localPosition;
            BR = transform.Find("BR").localPosition;
            
            Transform island = UIHelper.FindChildDeep(gameObject, ISLAND_HEAD).transform;
            for (int i = 0; i < island.childCount; i++)
            {
                Transform island1 = island.GetChild(i);
                // Example: "Island_Trade_3" splits into Island, Trade and 3, giving a trade island
                // with id 3.
                string[] str = island1.name.Split('_');
                if (str.Length != 3 || !ISLAND_HEAD.Equals(str[0])) continue;
                int id = ValueHelper.IntPrase(str[2]);
                // An id of 0 is skipped.
                if (id == 0) continue;
                if (TRADE_ISLAND.Equals(str[1]))
                {
                    LSharpBehavior ctrl = LSharpHelper.AddLSharp<LSharpBehavior>(island1.gameObject, "TradeIsland", false);
                    ((TradeIsland)ctrl.GetController()).Init(id);
                }
            }
        }

        public static void Create(OceanType enterOcean)
        {
            // The enum value's name forms the prefab name, for example OceanType.Pacific gives
            // "Ocean_Pacific".
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(string.Format(PREFAB_PATH_FORMAT, enterOcean));
            UIHelper.ResetTransform(obj, GameObject.Find("OceanPoint"), true);
            OceanController ctrl = (OceanController)LSharpHelper.AddLSharp<LSharpBehavior>(obj, "OceanController", true).GetController();
            ctrl.Init(enterOcean);
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
            // The unsubscribe is guarded because WorldMapManager or its Explore may already be
            // gone during teardown.
            if (WorldMapManager.Instance != null && WorldMapManager.Instance.Explore != null)
            {
                WorldMapManager.Instance.Explore.OnExploreChange -= CreateExplore;
            }
        }

        public void Init(OceanType ocean)
        {
            this.oceanType = ocean;

            //判断saveData的shipPos是否在最后ocean的包围盒内
            Vector3 shipPos = WorldMapManager.Instance.ShipPos;
            // A saved position is reused only if it belongs to this ocean and lies strictly inside
            // the box: x between TL.x and BR.x, z between BR.z and TL.z. Example with TL
            // (-10,0,10), BR (10,0,-10): (5,0,3) is kept and (12,0,3) is reset.
            if (WorldMapManager.Instance.LastOcean == ocean && shipPos.x > TL.x && shipPos.x < BR.x && shipPos.z < TL.z && shipPos.z > BR.z)
            {
                //是则使用saveData的坐标，不是则使用起始地坐标
                Ship.transform.position = WorldMapManager.Instance.ShipPos;
            }
            else
            {
                // The start point is also written back as the saved ship position, so the next
                // load sees a valid one.
                WorldMapManager.Instance.SetShipPos(shipStartPos, null);
                Ship.transform.position = shipStartPos;
            }

            //初始化时判断当前是否有event,如果有则创建
            CreateExplore();

            InitPirate();
            InitBox();

            // The subscription comes after the first CreateExplore, so the current event is
            // spawned once here and later changes go through the handler.
            WorldMapManager.Instance.Explore.OnExploreChange += CreateExplore;
        }

        private void CreateExplore()
        {
            // Without an active event nothing is spawned.
            if (WorldMapManager.Instance.Explore.IsNull)
            {
                return;
            }
            // Events for another ocean are left for that ocean's controller.
            if (WorldMapManager.Instance.Explore.Ocean != oceanType)
            {
                return;
            }

            GameObject entity = null;
            switch (WorldMapManager.Instance.Explore.Type)
            {
                case ExploreType.Help:
                    entity = CreateHelp(WorldMapManager.Instance.Explore.HelpInfo).gameObject;
                    break;
                case ExploreType.Pirate:
                    entity = CreatePirate(WorldMapManager.Instance.Explore.PirateInfo).gameObject;
                    break;
                case ExploreType.Box:
                    entity = CreateBox(WorldMapManager.Instance.Explore.BoxInfo).gameObject;
                    break;
                case ExploreType.Exp:
                    entity = CreateExp(WorldMapManager.Instance.Explore.ExpInfo).gameObject;
                    break;
            }
            // The entity stays null for an event type outside these four cases.
            WorldMapManager.Instance.Explore.Entity = entity;
            // The instruction call runs for any event that passed the checks, including one that
            // produced no entity.
            WorldMapController.Instance.Instruction();
        }

        private ExploreHelp CreateHelp(ExploreHelpInfo helpInfo)
        {
            return ExploreHelp.Create(helpInfo);
        }

        private ExplorePirate CreatePirate(ExplorePirateInfo pirateInfo)
        {
            return ExplorePirate.Create(pirateInfo);
        }

        private ExploreBox CreateBox(ExploreBoxInfo boxInfo)
        {
            return ExploreBox.Create(boxInfo);
        }

        private ExploreExp CreateExp(ExploreExpInfo expInfo)
        {
            return ExploreExp.Create(expInfo);
        }

        private void InitPirate()
        {
            var list = WorldMapManager.Instance.GetPirateList(oceanType);
            for (int i = 0; i < list.Count; i++)
            {
                var info = list[i];
                if (!pirateDic.ContainsKey(info.ID))
                {
                    pirateDic.Add(info.ID, info);
                    // The created pirate is not stored; only its info is recorded, and that record
                    // is what blocks a repeat spawn.
                    CreatePirate(info);
                }
            }
        }

        private void InitBox()
        {
            var list = WorldMapManager.Instance.GetBoxList(oceanType);
            for (int i = 0; i < list.Count; i++)
            {
                var info = list[i];
                if (!boxDic.ContainsKey(info.ID))
                {
                    boxDic.Add(info.ID, info);
                    CreateBox(info);
                }
            }
        }

        /// <summary>
        /// Rereads both lists, so pirates and boxes added since Init appear while existing ones are
        /// left alone.
        /// </summary>
        public void UpdateWorld()
        {
            InitPirate();
            InitBox();
        }

    }
}
