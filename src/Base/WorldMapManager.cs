/*
 * Keeps the player's world-map state (ship, last ocean, explore info, pirates, boxes, busy crew)
 * and wraps each world-map server request, changing that state only in success callbacks.
 * Listeners registered in the constructor drive the lifecycle: Manager_Init loads config,
 * fetch_player_info loads ship and player pirate data, prepare_ocean builds the ocean, and
 * player_info_clear and Manager_Clear reset it. Entering an ocean first saves the ship position
 * when the target differs from LastOcean, then loads OceanScene. workingRoleList counts busy crew:
 * entries are appended when pirates load or are attacked, and removed when the world list is
 * replaced or a pirate is deleted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    //世界地图管理器
    public partial class WorldMapManager : LMonoBehaviour
    {
        /// <summary>
        /// Config asset names passed to BJUtility.LoadJsonConfig in InitConfig; each file's root
        /// array is read entry by entry.
        /// </summary>
        const string CONFIG_EXPLORE_HELP_PATH = "GameConfigExploreHelp";
        const string CONFIG_EXPLORE_PIRATE_PATH = "GameConfigExplorePirate";

        /// <summary>
        /// 当前船id
        /// </summary>
        public int ShipID { get; private set; }
        /// <summary>
        /// 船位置
        /// </summary>
        public Vector3 ShipPos { get; private set; }
        /// <summary>
        /// 上次进入的海域
        /// </summary>
        public OceanType LastOcean { get; private set; }
        /// <summary>
        /// 探索次数购买数
        /// </summary>
        public int EnvAddValue { get; private set; }
        /// <summary>
        /// 探索信息
        /// </summary>
        public ExploreInfo Explore { get; private set; }
        /// <summary>
        /// 探索最大次数
        /// </summary>
        public int ExploreMaxTimes { get; private set; }
        /// <summary>
        /// 海盗可掠夺时间
        /// </summary>
        public long PirateSaveTime { get; private set; }
        /// <summary>
        /// 是否进入世界地图
        /// </summary>
        public bool InWorldMap
        {
            // True from the moment EnterOcean sets enterOcean until _ExitOcean resets it to None
            // after asking for the main scene.
            get { return enterOcean != OceanType.None; }
        }
        /// <summary>
        /// 开启世界宝箱所需贝里数
        /// </summary>
        public int OPEN_WORLD_BOX_TIMES { get; private set; }
        /// <summary>
        /// 世界海盗攻击所需贝里
        /// </summary>
        public int CRUSADE_WORLD_PIRATE_TIMES { get; private set; }
        /// <summary>
        /// 世界地图开放等级
        /// </summary>
        public int WORLD_MAP_OPEN_LEVEL { get; private set; }

        /// <summary>
        /// Static handle set by the constructor and nulled by Clear, so it is null between
        /// Manager_Clear and the next construction.
        /// </summary>
        public static WorldMapManager Instance;
        /// <summary>
        /// 玩家海盗列表
        /// </summary>
        private List<ExplorePirateInfo> userPirateList;
        /// <summary>
        /// 海盗列表
        /// </summary>
        private List<ExplorePirateInfo> pirateList;
        /// <summary>
        /// 宝箱列表
        /// </summary>
        private List<ExploreBoxInfo> boxList;
        /// <summary>
        /// 所有海域
        /// </summary>
        private List<OceanType> allOcean;
        /// <summary>
        /// 配置
        /// </summary>
        private Dictionary<int, ExploreHelpConfig> helpConfigDic;
        /// <summary>
        /// 海盗时间配置
        /// </summary>
        private Dictionary<int, long> pirateTimeDic;
        /// <summary>
        /// 正在工作的派遣船员
        /// </summary>
        private List<int> workingRoleList;
        /// <summary>
        /// 进入的海域
        /// </summary>
        private OceanType enterOcean;
        /// <summary>
        /// Allocates every list up front so getters and handlers never see null collections, then
        /// publishes itself as Instance and subscribes to five lifecycle events.
        /// </summary>
        public WorldMapManager(LSharpBehavior behavior)
            : base(behavior)
        {
            userPirateList = new List<ExplorePirateInfo>();
            pirateList = new List<ExplorePirateInfo>();
            boxList = new List<ExploreBoxInfo>();
            // allOcean is seeded with Pacific only.
            allOcean = new List<OceanType>() { OceanType.Pacific };
            helpConfigDic = new Dictionary<int, ExploreHelpConfig>();
            pirateTimeDic = new Dictionary<int, long>();
            workingRoleList = new List<int>();

            Instance = this;

            // Handlers are added as method groups; Clear removes the same method groups, which
            // must match for unsubscribing to take effect.
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().AddListener("prepare_ocean", PrepareOcean);
        }
        void InitConfig()
        {
            ExploreMaxTimes = GameConfigValuesManager.Instance.GetIntValue("ExploreTimes");

            JsonValue helpJson = BJUtility.LoadJsonConfig(CONFIG_EXPLORE_HELP_PATH).Get("root");
            for (int i = 0; i < helpJson.GetLength(); ++i)
            {
                ExploreHelpConfig help = new ExploreHelpConfig(helpJson.Get(i));
                // Dictionary.Add throws on a repeated ID, so each help config ID must be unique,
                // and InitConfig must run once per instance because these dictionaries are not
                // cleared by Clear.
                helpConfigDic.Add(help.ID, help);
            }
            JsonValue pirateJson = BJUtility.LoadJsonConfig(CONFIG_EXPLORE_PIRATE_PATH).Get("root");
            for (int i = 0; i < pirateJson.GetLength(); ++i)
            {
                // Maps pirate id to its "time" value for GetPirateTime; a duplicate id throws here
                // as well.
                pirateTimeDic.Add(pirateJson.Get(i).Get("id").GetInt(), pirateJson.Get(i).Get("time").GetLong());
            }

            PirateSaveTime = GameConfigValuesManager.Instance.GetValue("pirateOutTime").GetLong();

            OPEN_WORLD_BOX_TIMES = GameConfigValuesManager.Instance.GetIntValue("OpenWorldBoxTimes");
            CRUSADE_WORLD_PIRATE_TIMES = GameConfigValuesManager.Instance.GetIntValue("CrusadePirateTimes");
            WORLD_MAP_OPEN_LEVEL = GameConfigValuesManager.Instance.GetIntValue("WorldMapOpenLevel");
        }
        void LoadNetInfo(JsonValue profileJson)
        {
            // Without shipInfo the method returns before touching anything, so ShipID, ShipPos,
            // LastOcean and Explore keep their previous values, and Explore stays null if never
            // loaded.
            JsonValue shipJson = profileJson.Get("shipInfo");

            if (shipJson == null)
            {
                return;
            }
            ShipID = shipJson.Get("shipId").GetInt();
            // The server's 2D position becomes a ground-plane vector: shipPosX goes to x, shipPosY
            // to z, and y is fixed at 0; SetShipPos sends it back the same way.
            ShipPos = new Vector3(shipJson.Get("shipPosX").GetFloat(), 0f, shipJson.Get("shipPosY").GetFloat());
            LastOcean = (OceanType)shipJson.Get("shipMapType").GetInt();

            JsonValue exploreJson = profileJson.Get("exploreInfo");
            // Explore is created only here; RequestExplore and ExploreEvent call methods on it, so
            // they require this branch to have run.
            Explore = new ExploreInfo(exploreJson.Get("eventInfo"));

            JsonValue pirateJson = exploreJson.Get("pirateInfo");
            for (int i = 0; i < pirateJson.GetLength(); ++i)
            {
                ExplorePirateInfo info = new ExplorePirateInfo(pirateJson.Get(i));
                // Player pirates are appended without clearing first; only player_info_clear
                // empties this list, since RequestWorldEvent leaves it alone.
                userPirateList.Add(info);
                // Their crews are marked busy too, so IsRoleInBattle covers player pirates as well
                // as world pirates.
                AddRoleList(info.RoleList);
            }
        }
        void ClearPlayerInfo()
        {
            // Only runtime lists are emptied; config dictionaries and ship fields are kept.
            userPirateList.Clear();
            pirateList.Clear();
            boxList.Clear();
            workingRoleList.Clear();
        }
        void Clear()
        {
            // Instance is nulled first, then all five subscriptions are removed so no later event
            // reaches this object.
            Instance = null;

            ClearPlayerInfo();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().RemoveListener("prepare_ocean", PrepareOcean);
        }
        /// <summary>
        /// 选船
        /// </summary>
        /// <param name="shipId"></param>
        /// <param name="onSuccess"></param>
        public void SelectShip(int shipId, SystemDelegate.VoidDelegate onSuccess)
        {
            // The ship id is stored only after the server accepts it; the caller's callback runs
            // next, then the ship model is rebuilt if a ShipMoveController exists.
            SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_SELECT_WORLD_SHIP, delegate (JsonValue json)
            {
                ShipID = shipId;

                if (onSuccess != null)
                {
                    onSuccess();
                }
                if (ShipMoveController.Instance != null)
                {
                    ShipMoveController.Instance.CreateShip();
                }
            });
            command.AddField("id", shipId);

            SocketManager.GetInstance().Send(command);
        }
        /// <summary>
        /// 进上次的海域
        /// </summary>
        public void EnterOcean()
        {
            EnterOcean(LastOcean);
        }
        /// <summary>
        /// 进海域
        /// </summary>
        /// <param name="ocean"></param>
        public void EnterOcean(OceanType ocean)
        {
            // Entering a different ocean takes two passes. Example: LastOcean is Pacific and ocean
            // is Atlantic; enterOcean becomes Atlantic, SetShipPos sends position (0,0) with map
            // type Atlantic, its success sets LastOcean to Atlantic, and the recursive call then
            // passes this check and loads the scene.
            if (ocean != LastOcean)
            {
                // Must be set before SetShipPos, because that request sends (int)enterOcean as the
                // map type and copies it into LastOcean on success.
                enterOcean = ocean;
                SetShipPos(Vector3.zero, delegate
                {
                    EnterOcean(ocean);
                });
                return;
            }
            FakePlayerManager.Instance.InitPort(ocean);
            enterOcean = ocean;

            HTScene oceanScene = new OceanScene();
            oceanScene.Init();
            HTSceneManager.GetInstance().LoadScene(oceanScene);
        }

        #region 创建海洋
        public void PrepareOcean()
        {
            // Runs on the prepare_ocean event; world boxes and pirates are refreshed from the
            // server before any ocean objects are built.
            RequestWorldEvent(delegate
            {
                StartCoroutine(_PrepareOcean());
            });
        }
        IEnumerator _PrepareOcean()
        {
            // Creation waits until the end of the current frame, then builds the ship, the ocean
            // for enterOcean, and initialises WorldMapController, in that order.
            yield return new WaitForEndOfFrame();

            CreateShip();
            OceanController.Create(enterOcean);
            WorldMapController.Instance.Init();
        }
        /// <summary>
        /// 请求世界事件
        /// </summary>
        void RequestWorldEvent(SystemDelegate.VoidDelegate onComplete)
        {
            SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_REQUEST_WORLD_EXPLORE_INFO, delegate (JsonValue json)
            {
                // Lists are replaced, not cleared, so a list returned earlier by GetBoxList keeps
                // its old contents; boxes failing ActiveEnable are dropped.
                boxList = new List<ExploreBoxInfo>();
                JsonValue boxJson = json.Get("boxInfo");
                for (int i = 0; i < boxJson.GetLength(); ++i)
                {
                    ExploreBoxInfo info = new ExploreBoxInfo(boxJson.Get(i), false);
                    if (info.ActiveEnable())
                    {
                        boxList.Add(info);
                    }
                }

                // List.Remove drops one occurrence per call, so each role listed by an old world
                // pirate releases one busy entry; player pirate crews are untouched.
                foreach (ExplorePirateInfo oldInfo in pirateList)
                {
                    foreach (int roleId in oldInfo.RoleList)
                    {
                        workingRoleList.Remove(roleId);
                    }
                }
                pirateList = new List<ExplorePirateInfo>();
                JsonValue pirateJson = json.Get("pirateInfo");
                for (int i = 0; i < pirateJson.GetLength(); ++i)
                {
                    ExplorePirateInfo info = new ExplorePirateInfo(pirateJson.Get(i));
                    if (info.ActiveEnable())
                    {
                        pirateList.Add(info);
                        // Crews of active pirates are marked busy; the previous list's crews were
                        // released above.
                        AddRoleList(info.RoleList);
                    }
                }

                // onComplete runs only after both lists are rebuilt.
                if (onComplete != null)
                {
                    onComplete();
                }
            });
            SocketManager.GetInstance().Send(command);
        }
        /// <summary>
        /// 请求成功
        /// </summary>
        public void OnWorldEvent()
        {
            // UpdateWorld is bound to the OceanController instance present when OnWorldEvent is
            // called, and runs after the refresh completes.
            RequestWorldEvent(OceanController.Instance.UpdateWorld);
        }
        #endregion

        #region 退出海域
        /// <summary>
        /// 创建船
        /// </summary>
        void CreateShip()
        {
            ShipMoveController.Instance.CreateShip();
        }
        /// <summary>
        /// 船进港
        /// </summary>
        public void SetShipPos(Vector3 pos, SystemDelegate.VoidDelegate onSuccess = null)
        {
            SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_UPDATE_SHIP_POS, delegate (JsonValue json)
            {
                // ShipPos keeps the exact vector while the server received rounded values;
                // LastOcean takes enterOcean, which is how EnterOcean's first pass switches
                // oceans.
                ShipPos = pos;
                LastOcean = enterOcean;

                if (onSuccess != null)
                {
                    onSuccess();
                }
            });
            // Mathf.Round sends the nearest whole number, e.g. x = 12.6 is sent as 13; z is sent
            // under shipPosY.
            command.AddField("shipPosX", (float)Mathf.Round(pos.x));
            command.AddField("shipPosY", (float)Mathf.Round(pos.z));
            command.AddField("shipMapType", (int)enterOcean);

            SocketManager.GetInstance().Send(command);
        }
        /// <summary>
        /// 退出海域
        /// </summary>
        public void ExitOcean()
        {
            // pause is raised while the cloud transition plays; _ExitOcean waits on it, so the
            // main scene loads only once the server has saved the position and the animation has
            // finished, whichever comes last.
            pause = true;
            CloudAnimationController.Create().PlayReverse(delegate
            {
                pause = false;
            });
            // The ship's current world position is saved under the still-set enterOcean, so
            // LastOcean ends up as the ocean being left.
            SetShipPos(ShipMoveController.Instance.transform.position, delegate
            {
                mBehavior.StartCoroutine(_ExitOcean());
            });
        }
        bool pause;
        IEnumerator _ExitOcean()
        {
            while (pause)
            {
                yield return null;
            }
            GlobalConfig.Instance.LoadMainScene();
            // enterOcean is reset only after LoadMainScene is called, so InWorldMap stays true
            // until then.
            enterOcean = OceanType.None;
        }
        #endregion

        /// <summary>
        /// 海盗列表
        /// </summary>
        /// <returns></returns>
        public List<ExplorePirateInfo> GetPirateList(OceanType ocean)
        {
            // Builds a new list on each call from player pirates followed by world pirates,
            // keeping only those in the given ocean.
            List<ExplorePirateInfo> list = new List<ExplorePirateInfo>();
            list.AddRange(userPirateList);
            list.AddRange(pirateList);
            return list.FindAll(delegate (ExplorePirateInfo p)
            {
                return p.Ocean == ocean;
            });
        }
        /// <summary>
        /// 宝箱列表
        /// </summary>
        /// <returns></returns>
        public List<ExploreBoxInfo> GetBoxList(OceanType ocean)
        {
            // Returns the live field; RequestWorldEvent swaps in a new list on each refresh.
            return boxList;
        }
        /// <summary>
        /// 配置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ExploreHelpConfig GetHelpConfig(int id)
        {
            ExploreHelpConfig config = null;
            // Returns null for an id not present in the help config.
            if (helpConfigDic.ContainsKey(id))
            {
                config = helpConfigDic[id];
            }
            return config;
        }
        /// <summary>
        /// 开始探索
        /// </summary>
        public void RequestExplore()
        {
            SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_REQUEST_EXPLORE, delegate (JsonValue json)
            {
                // Both steps run only on success; Explore must already exist from LoadNetInfo.
                TimesManager.Instance.GetEnergyTimes(EnergyTimesType.Explore).Reduce();
                Explore.Update(json.Get("exploreInfo").Get("eventInfo"));
            });
            SocketManager.GetInstance().Send(command);
        }
        /// <summary>
        /// 请求宝箱
        /// </summary>
        /// <param name="boxInfo"></param>
        public void RequestBoxReward(ExploreBoxInfo boxInfo, SystemDelegate.NetDelegate onSuccess, SystemDelegate.VoidDelegate onFaild = null)
        {
            // onSuccess goes straight to the command; the failure handler below reads the status
            // code.
            SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_EXPLORE_OPEN_BOX, onSuccess, delegate (JsonValue json)
            {
                int sc = json.Get("sc").GetInt();
                // Status 2209 shows the explore_box_not_exist tip; onFaild runs for every failure
                // code.
                if (sc == 2209)
                {
                    WeakTipController.Create(LanguageTool.GetText(LanguageExploreKeys.explore_box_not_exist));
                }
                if (onFaild != null)
                {
                    onFaild();
                }
            });
            command.AddField("mapId", (int)boxInfo.Ocean);
            command.AddField("id", boxInfo.ID);
            // 1 marks the player's own box, 2 any other; CrusadePirate uses the same encoding.
            command.AddField("type", boxInfo.IsSelf ? 1 : 2);
            SocketManager.GetInstance().Send(command);
        }
        /// <summary>
        /// 完成探索事件
        /// </summary>
        public void ExploreEvent(SystemDelegate.NetDelegate onSuccess = null, bool help = false)
        {
            SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_START_EXPLORE_EVENT, delegate (JsonValue json)
            {
                // Explore is marked completed before the caller's callback, and the task event
                // fires after it.
                Explore.Completed();
                if (onSuccess != null)
                {
                    onSuccess(json);
                }

                TaskEventManager.Instance.OnCompletedExplore();
            });
            command.AddField("isHelp", help);
            SocketManager.GetInstance().Send(command);
        }
        /// <summary>
        /// 海盗出港时间
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public long GetPirateTime(int id)
        {
            if (pirateTimeDic.ContainsKey(id))
            {
                return pirateTimeDic[id];
            }
            // Fallback for an id missing from the pirate config: 4 * 3600 = 14400, in the same
            // units as the configured times.
            return 4 * 3600;
        }
        /// <summary>
        /// 船员是否在战斗中
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public bool IsRoleInBattle(int roleId)
        {
            // True while the role sits in a player pirate's crew, an active world pirate's crew,
            // or a crew sent by CrusadePirate.
            return workingRoleList.Contains(roleId);
        }
        /// <summary>
        /// 攻击海盗
        /// </summary>
        /// <param name="pirateInfo"></param>
        /// <param name="roleList"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onFaild"></param>
        public void CrusadePirate(ExplorePirateInfo pirateInfo, List<int> roleList, SystemDelegate.VoidDelegate onSuccess, SystemDelegate.IntDelegate onFaild)
        {
            SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_CRUSADE_PIRATE, delegate (JsonValue json)
            {
                // The chosen crew is attached and marked busy only after the server accepts the
                // attack; on failure only the status code is passed to onFaild.
                pirateInfo.SetRoleList(roleList);
                workingRoleList.AddRange(pirateInfo.RoleList);

                if (onSuccess != null)
                {
                    onSuccess();
                }
            }, delegate (JsonValue json)
            {
                int sc = json.Get("sc").GetInt();
                if (onFaild != null)
                {
                    onFaild(sc);
                }
            });
            command.AddField("id", pirateInfo.ID);
            command.AddField("mapId", (int)pirateInfo.Ocean);
            command.AddField("type", pirateInfo.IsSelf ? 1 : 2);
            command.AddField("heroList", JsonUtility.CreateJsonByIntList(roleList));

            SocketManager.GetInstance().Send(command);
        }
        /// <summary>
        /// 领取海盗奖励
        /// </summary>
        /// <param name="pirate"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onFaild"></param>
        public void GetPirateReward(ExplorePirate pirate, SystemDelegate.VoidDelegate onSuccess, SystemDelegate.IntDelegate onFaild)
        {
            // Remaining time is measured when the request is sent, not when the reply arrives.
            // Example: InvalidTime 5000 and current time 4400 give 600, which is priced as a
            // PirateCD cost; 0 or less means no cost.
            long remaining = pirate.Info.InvalidTime - GameManager.GetInstance().GetCurrentTime();
            SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_CRUSADE_PIRATE_COMPLETED, delegate (JsonValue json)
            {
                CostInfo cost = null;
                if (remaining > 0)
                {
                    cost = TimeCostManager.Instance.GetCostByTime(TimeCostType.PirateCD, (int)remaining);
                }
                RewardInfo rewardInfo = new RewardInfo();
                // One reward item per crew member, taken in order: a crew of 3 collects items 0, 1
                // and 2, so the reward must hold at least as many items as the crew.
                for (int i = 0; i < pirate.Info.RoleList.Count; i++)
                {
                    rewardInfo.AddItem(pirate.Info.Reward.GetItems()[i]);
                }
                // Currency and cost are applied, the close-up is shown with DestroyPirate as its
                // callback, and then the pirate and its crew are released before onSuccess.
                RewardManager.Instance.ProcessCurrency(rewardInfo, cost);
                ClickRewardController.CreateCloseUp(pirate.DestroyPirate, rewardInfo);
                DeletePirate(pirate.Info);
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }, delegate (JsonValue json)
            {
                int sc = json.Get("sc").GetInt();
                if (onFaild != null)
                {
                    onFaild(sc);
                }
            });
            command.AddField("id", pirate.Info.ID);

            SocketManager.GetInstance().Send(command);
        }
        /// <summary>
        /// Drops a beaten pirate from both lists and frees its crew; a second call finds nothing.
        /// </summary>
        public void DeletePirate(ExplorePirateInfo info)
        {
            // The non-short-circuit | always runs both Remove calls, so the info leaves whichever
            // list holds it, or both, and the crew is then freed once.
            if (userPirateList.Remove(info) | pirateList.Remove(info))
            {
                // Each crew role loses one busy entry.
                info.RoleList.ForEach(role => workingRoleList.Remove(role));
            }
        }
        void AddRoleList(List<int> list)
        {
            // Appends without deduplication, so a role can be counted more than once and each
            // removal drops a single entry.
            workingRoleList.AddRange(list);
        }
    }
}
