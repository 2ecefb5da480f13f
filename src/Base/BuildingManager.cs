/*
 * Holds the live buildings of the map, keyed by instance ID, along with the building configs
 * loaded from JSON and a per-config collected count taken from the profile. Its lifecycle runs on
 * events: Manager_Init loads the configs, player or visit info fills or clears the player data,
 * and Manager_Clear tears everything down. BuildRequest stores the building, the operation and the
 * callbacks in fields, and SendBuildCommand reads those fields to send command 21001. The
 * CheckNotify methods add up how many buildings can still be placed or collected, and that total
 * feeds the badge registered in OnStart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BJFramework;
using BJDebug=BJFramework.BJDebug;
using NetDelegate = SystemDelegate.NetDelegate;
namespace Base {
	public class BuildingManager : LMonoBehaviour {
		/// <summary>
		/// The badge id, used both by Notify and when OnStart registers CheckNotify.
		/// </summary>
		private const int NOTIFY_ID = 101;
		/// <summary>
		/// Set in the constructor and nulled in Clear, so it is only valid between those two calls.
		/// </summary>
		public static BuildingManager Instance;
		private const string CONFIG_BUILDING_PATH = "GameConfigBuildingInfo";
		/// <summary>
		/// BuildRequest writes mBuiding, mBuildType and both callbacks, and SendBuildCommand reads
		/// them. A new request made before the previous send replaces them.
		/// </summary>
		private Building mBuiding;
		private SystemDelegate.NetDelegate buildSuccesscallback;
		private SystemDelegate.NetDelegate buildFaildcallback;
		private BuildOperateType mBuildType;
		private Dictionary<int,Building> mBuildingDict = new Dictionary<int, Building>();
		public List<BuildingInfo> WidgetInfoList = new List<BuildingInfo>();
		/// <summary>
		/// Maps each config id to the count read from the profile's collectInfo. A missing key
		/// counts as zero.
		/// </summary>
		private Dictionary<int,int> mCollectInfoDict = new Dictionary<int, int>();
		public bool LongPressStatus = true;
		/// <summary>
		/// While these flags are true, CheckNotifyAnimal and CheckNotifyFactory report zero.
		/// OnLevelUp sets both to false.
		/// </summary>
		public bool AnimalReview = true;
		public bool FactoryReview = true;
		#region 配置读取
		private Dictionary<int,BuildingConfig> mBuildConfigDic = new Dictionary<int,BuildingConfig>();
		#endregion
		public BuildingManager(LSharpBehavior behavior):base(behavior){
			Instance = this;
			EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
			EventNotificationCenter.GetInstance().AddListener<JsonValue> ("fetch_player_info", LoadNetInfo);
			EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
			EventNotificationCenter.GetInstance().AddListener<JsonValue> ("fetch_visit_info", LoadNetInfo);
			EventNotificationCenter.GetInstance().AddListener("visit_info_clear", ClearPlayerInfo);
			EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
			EventNotificationCenter.GetInstance().AddListener<int,int>("player_level_up", OnLevelUp);
			KnapsackManager.Instance.changeNumEvent += OnKnapscakItemEvent;
		}
		/// <summary>
		/// This appends rather than replaces, so ClearPlayerInfo must run before a second load. A
		/// configId that repeats in collectInfo, or that is already in the dictionary, makes
		/// Dictionary.Add throw.
		/// </summary>
		private void LoadNetInfo(JsonValue profileJson)
		{
			JsonValue buildingInfo = profileJson.Get("buildingInfo");
			for (int i=0,max=buildingInfo.GetLength(); i<max; i++)
			{
				BuildingInfo info = new BuildingInfo(buildingInfo.Get(i));
				WidgetInfoList.Add(info);
			}
			JsonValue collectInfo = profileJson.Get ("collectInfo");
			for (int i=0, max=collectInfo.GetLength(); i<max; i++) {
				JsonValue info = collectInfo.Get (i);
				mCollectInfoDict.Add (info.Get ("configId").GetInt(), info.Get ("num").GetInt ());
			}
		}
		public void Notify()
		{
			NotifyManager.Instance.Notify (NOTIFY_ID);
		}
		/// <summary>
		/// A level-up can unlock new animal and factory slots, so the method clears both review
		/// flags and recomputes the badge.
		/// </summary>
		void OnLevelUp (int pre, int cur)
		{
			AnimalReview = false;
			FactoryReview = false;
			Notify ();
		}
		/// <summary>
		/// Recomputes the badge only when a factory-type resource changes in the knapsack. Special
		/// items and unknown types are ignored.
		/// </summary>
		void OnKnapscakItemEvent(int type)
		{
			if (ResourcesManager.specialItem.Contains (type))
				return;
			ResourcesConfig config = ResourcesManager.Instance.GetResourcesConfigById (type);
			if (config == null || config.Type != (int)ResourceType.Factory)
				return;
			Notify ();
		}

		public int CheckNotify()
		{
			int num = CheckNotifyFactory ();
			num += CheckNotifyAnimal ();
			num += CheckNotifyRole ();
			num += CheckNotifyField ();
			num += CheckNotifyDecoration ();
			return num;
		}
		/// <summary>
		/// Adds one for each decoration config whose collected count is above zero, whatever the
		/// count is. For example, counts of 3, 0 and 1 give 2.
		/// </summary>
		public int CheckNotifyDecoration()
		{
			int num = 0;
			var configs = GetBuildingConfigsByType (BuildingType.Decoration);
			for (int i = 0; i < configs.Count; i++) {
				num += GetCollectNumByConfigId (configs [i].Id) > 0 ? 1 : 0;
			}
			return num;
		}
		/// <summary>
		/// Returns the current level's limit for config id 2000 minus the number already placed.
		/// For example, a limit of 6 with 4 placed gives 2.
		/// </summary>
		public int CheckNotifyField()
		{
			int fieldNum = GetBuildingsByConfigId(2000).Count;
			int totalNum = PlayerLevelManager.Instance.currentConfig.GetBuildLimitCountById(2000);
			return totalNum - fieldNum;
		}
		/// <summary>
		/// Adds the free slots of each role config, but only when the next copy is affordable,
		/// priced as GetCostInfoByNum(currentNum+1). For example, a limit of 3 with 1 placed and an
		/// affordable second copy adds 2.
		/// </summary>
		public int CheckNotifyRole()
		{
			int num = 0;
			var configs = GetBuildingConfigsByType (BuildingType.Role);
			for (int i = 0; i < configs.Count; i++) {
				BuildingConfig config = configs [i];
				int currentNum = GetBuildingsByConfigId (config.Id).Count;
				int unlockNum = PlayerLevelManager.Instance.currentConfig.GetBuildLimitCountById (config.Id);
				if (currentNum >= unlockNum || !RewardManager.Instance.CostCheck(config.GetCostInfoByNum(currentNum+1), false))
					continue;
				num += unlockNum - currentNum;
			}
			return num;
		}
		/// <summary>
		/// Counts free slots only for configs whose limit changed since the previous level, so
		/// slots unlocked earlier are not reported again. For example, a limit of 1 at level 4 and
		/// 2 at level 5, with 1 built, adds 1. At level 1 there is no previous level, so every
		/// config counts.
		/// </summary>
		public int CheckNotifyAnimal()
		{
			if (AnimalReview) return 0;
			int num = 0;
			var configs = GetBuildingConfigsByType (BuildingType.Animal);
			for (int i = 0; i < configs.Count; i++) {
				BuildingConfig config = configs [i];
				int unlockNum = PlayerLevelManager.Instance.currentConfig.GetBuildLimitCountById (config.Id);
				int currentLv = PlayerLevelManager.Instance.currentLevel;
				if (currentLv > 1) {
					var preConfig = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel (currentLv - 1);
					int preUnlockNum = preConfig.GetBuildLimitCountById (config.Id);
					if (unlockNum == preUnlockNum)
						continue;
				}
				int currentNum = GetBuildingsByConfigId (config.Id).Count;
				num += unlockNum - currentNum;
			}
			return num;
		}
		/// <summary>
		/// Applies the same rule as CheckNotifyAnimal, but to factory configs and gated by
		/// FactoryReview.
		/// </summary>
		public int CheckNotifyFactory()
		{
			if (FactoryReview) return 0;
			int num = 0;
			var configs = GetBuildingConfigsByType (BuildingType.Factory);
			for (int i = 0; i < configs.Count; i++) {
				BuildingConfig config = configs [i];
				int unlockNum = PlayerLevelManager.Instance.currentConfig.GetBuildLimitCountById (config.Id);
				int currentLv = PlayerLevelManager.Instance.currentLevel;
				if (currentLv > 1) {
					var preConfig = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel (currentLv - 1);
					int preUnlockNum = preConfig.GetBuildLimitCountById (config.Id);
					if (unlockNum == preUnlockNum)
						continue;
				}
				int currentNum = GetBuildingsByConfigId (config.Id).Count;
				num += unlockNum - currentNum;
			}
			return num;
		}
		/// <summary>
		/// In visit mode the badge is neither registered nor shown.
		/// </summary>
		public void OnStart()
		{
			if (!GlobalConfig.isVisitModel)
			{
				NotifyManager.Instance.GetOpBtn (NOTIFY_ID).SetNotifyEvent(CheckNotify);
				Notify ();
			}
		}
		/// <summary>
		/// Returns one more than the largest building instance ID. For example, IDs 3 and 7 give 8,
		/// and an empty map gives 1. A Create send uses this value as the new building's id.
		/// </summary>
		public int GetNewConfigId ()
		{
			int maxId = 0;
			foreach(Building b in mBuildingDict.Values)
			{
				if(b.ID > maxId) maxId = b.ID;
			}
			return maxId+1;
		}
		public int GetCollectNumByConfigId(int configId)
		{
			int num = 0;
			if (mCollectInfoDict.ContainsKey (configId))
				num = mCollectInfoDict [configId];
			return num;
		}
		/// <summary>
		/// Adds changeNum to the stored count, starting from zero for a new key. A negative
		/// changeNum lowers it, so 2 with -1 leaves 1.
		/// </summary>
		public void ChangeCollectDict(int configId, int changeNum)
		{
			int num = 0;
			if (mCollectInfoDict.ContainsKey (configId)) {
				num = mCollectInfoDict [configId];
				mCollectInfoDict.Remove (configId);
			}
			mCollectInfoDict.Add (configId, num + changeNum);
		}
		/// <summary>
		/// Toggles colliders on every building while one is dragged, except exceptObj when given.
		/// </summary>
		public void OnDragBuild (bool colliderStatus, GameObject exceptObj = null, Gesture gesture = null)
		{
			foreach (Building building in mBuildingDict.Values) {
				if (exceptObj != null && building.gameObject == exceptObj)
					continue;
				building.gameObject.GetComponent<BoxCollider>().enabled = colliderStatus;
			}

			// Obstacles get the same collider state.
			ObstacleManager.Instance.OnDragBuild (colliderStatus);
		}

//--------------------------配置读取-----------------------------
		private void InitConfig(){
			// Configs are stored by Id through the indexer, so a later entry with the same Id
			// replaces an earlier one. Any resources a config lists are registered as seeds.
			JsonValue jsonConfig = BJUtility.LoadJsonConfig(CONFIG_BUILDING_PATH);
			JsonValue configRoot = jsonConfig.Get("root");
			for(int i=0;i<configRoot.GetLength();i++)
			{
				BuildingConfig newBuilding = new BuildingConfig();
				newBuilding.Load(configRoot.Get(i));
				mBuildConfigDic[newBuilding.Id] = newBuilding;
				if (newBuilding.AllRes.Count > 0)
					ResourcesManager.Instance.AddSeed (newBuilding.AllRes);
			}
		}
		/// <summary>
		/// For an unknown ID this returns null and logs an error.
		/// </summary>
		public Building GetBuildingByID(int buildingId){
			Building building = null;
			if(mBuildingDict.ContainsKey(buildingId)) 
				building = mBuildingDict[buildingId];
			else
				BJDebug.LogError(string.Format("GetBuildingInstanceByID: cannot find ID {0} ", buildingId));
			return building;
		}
		/// <summary>
		/// Returns the index of build among buildings of that config. If build is absent, it
		/// returns the list's count, which is the index a new building would take (2 for a list of
		/// two).
		/// </summary>
		public int GetIndexByBuilding(int configId, Building build)
		{
			var list = GetBuildingsByConfigId (configId);
			int i = list.IndexOf (build);
			if (i == -1)
				i = list.Count;
			return i;
		}
		public List<Building> GetBuildingsByType(int type){
			List<Building> list = new List<Building>();
			foreach(Building build in mBuildingDict.Values)
			{
				if(build.config.Type == type)
					list.Add(build);
			}
			return list;
		}
		public BuildingConfig GetBuildingConfigByID(int id){
			BuildingConfig config = null;
			if(mBuildConfigDic.ContainsKey(id))
				config = mBuildConfigDic[id];
			else
				BJDebug.LogError(string.Format("GetBuildingConfigByID Error ID{0}",id));
			return config;
		}
		public List<Building> GetBuildingsByConfigId(int configId)
		{
			List<Building> list = new List<Building>();
			foreach(Building build in mBuildingDict.Values)
			{
				if(build.config.Id == configId)
					list.Add(build);
			}
			return list;
		}
		public List<Building> GetCreateBuildingsByConfigId(int configId)
		{
			List<Building> list = new List<Building>();
			foreach(Building build in mBuildingDict.Values)
			{
				if(build.data.CreateFlag && build.config.Id == configId)
					list.Add(build);
			}
			return list;
		}
		/// <summary>
		/// Returns the live dictionary itself, so any change a caller makes affects this manager.
		/// </summary>
		public Dictionary<int,Building> GetBuildingDict(){
			return mBuildingDict;
		}
		/// <summary>
		/// All returns every config. Other types match on PerformType, not on the numeric Type that
		/// GetBuildingsByType uses.
		/// </summary>
		public List<BuildingConfig> GetBuildingConfigsByType(BuildingType type)
		{
			if (type == BuildingType.All)
				return mBuildConfigDic.Values.ToList ();
			List<BuildingConfig> configs = mBuildConfigDic.Values.ToList ().FindAll (b => b.PerformType == type);	
			return configs;
		}

		/// <summary>
		/// Returns the buildings of a config whose data, read as ProductionBuildingData, is in the
		/// given state.
		/// </summary>
		public List<Building> GetProductState (int configId, ProductionState state)
		{
			List<Building> arr = new List<Building> ();
			for (int j = 0,max = Instance.GetBuildingsByConfigId (configId).Count; j < max;j++) {
				Building item = Instance.GetBuildingsByConfigId (configId)[j];
				if((item.data as ProductionBuildingData).CurrentState == state){
					arr.Add (item);
				}
			}
			return arr;
		}
		/// <summary>
		/// For Create, when none of this config is in collected stock, the cost of copy count+1 is
		/// checked with SendBuildCommand passed along. If that check fails, the method returns
		/// without sending. In every other case the command is sent immediately.
		/// </summary>
		public void BuildRequest(BuildOperateType operType, Building building,NetDelegate successCallback,NetDelegate failCallback = null)
		{//创建建筑 ==>　发送指令21001 通信成功 ==>　回调函数
            mBuiding = building;
            mBuildType = operType;
			buildSuccesscallback = successCallback;
            buildFaildcallback = failCallback;
			if (operType == BuildOperateType.Create) {
				if (Instance.GetCollectNumByConfigId (building.config.Id) == 0) {
					int count = Instance.GetBuildingsByConfigId (building.config.Id).Count;
					if (!RewardManager.Instance.CostCheck (building.config.GetCostInfoByNum (count + 1), true, SendBuildCommand))
						return;
				}
			}
            SendBuildCommand();
		}
		public void SendBuildCommand ()
		{
			// On success, the caller's callback runs first and then the badge is recomputed.
			// Failures go to the stored fail callback, which may be null.
			SocketNetCommand buildNetComm =  new SocketNetCommand((short)21001, json => {
				buildSuccesscallback(json);
				Notify ();
			}, buildFaildcallback);
			buildNetComm.AddField("operType",(int)mBuildType);
			// Create sends a new id, the config, the time and the position. Move sends the id and
			// position. ConstructFinish sends only the id. Euler sends the y rotation rounded to
			// whole degrees, so 89.6 becomes 90.
			switch (mBuildType) {
			case BuildOperateType.Create:
				buildNetComm.AddField("id",GetNewConfigId());
				buildNetComm.AddField("configId",mBuiding.config.Id);
				buildNetComm.AddField("createTime",GameManager.GetInstance().GetCurrentTime ());
				buildNetComm.AddField ("x", mBuiding.simObject.Position.x);
				buildNetComm.AddField ("y", mBuiding.simObject.Position.y);
				buildNetComm.AddField ("z", mBuiding.simObject.Position.z);
				break;
			case BuildOperateType.Move:
				buildNetComm.AddField("id",mBuiding.ID);
				buildNetComm.AddField ("x", mBuiding.simObject.Position.x);
				buildNetComm.AddField ("y", mBuiding.simObject.Position.y);
				buildNetComm.AddField ("z", mBuiding.simObject.Position.z);
				break;
			case BuildOperateType.ConstructFinish:
				buildNetComm.AddField("id",mBuiding.ID);
				break;
			case BuildOperateType.Euler:
				buildNetComm.AddField("id",mBuiding.ID);
				buildNetComm.AddField ("euler", Mathf.RoundToInt (mBuiding.Model.transform.localEulerAngles.y));
				break;
			default:
				BJDebug.LogCR ("BuildOperateType Error");
				break;
			}
			SocketDelayManager.Instance.SendDelay (buildNetComm, false);
		}
		/// <summary>
		/// If the ID is already present, this does nothing and the first building is kept.
		/// </summary>
		public void AddBuilding(Building b)
		{
			if (!mBuildingDict.ContainsKey(b.ID))
				mBuildingDict.Add(b.ID, b);
		}
		public void RemoveBuilding(MapWidget b)
		{
			if(mBuildingDict.ContainsKey(b.ID))
				mBuildingDict.Remove(b.ID);
		}

		/// <summary>
		/// Drops only per-player data. The configs and Instance stay, so the next profile or visit
		/// load can refill them.
		/// </summary>
		private void ClearPlayerInfo()
		{
			mBuildingDict.Clear ();
			WidgetInfoList.Clear ();
			mCollectInfoDict.Clear ();
		}

		/// <summary>
		/// Nulls Instance, empties buildings and configs, and removes every listener the
		/// constructor added.
		/// </summary>
		private void Clear(){
			Instance = null;
			mBuildingDict.Clear();
			mBuildConfigDic.Clear ();
			EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
			EventNotificationCenter.GetInstance().RemoveListener<JsonValue> ("fetch_player_info", LoadNetInfo);
			EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
			EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
			EventNotificationCenter.GetInstance().RemoveListener<JsonValue> ("fetch_visit_info", LoadNetInfo);
			EventNotificationCenter.GetInstance().RemoveListener("visit_info_clear", ClearPlayerInfo);
			EventNotificationCenter.GetInstance().RemoveListener<int,int>("player_level_up", OnLevelUp);
			KnapsackManager.Instance.changeNumEvent -= OnKnapscakItemEvent;
		}
		/// <summary>
		/// Reads the code from sc, uses the name of the matching LanguageBuildingErrorKey as a text
		/// key, shows that text as a weak tip, then passes the same JSON to fun.
		/// </summary>
		public void GlobalNetBuildHandle (JsonValue jsonData, SystemDelegate.NetDelegate fun = null)
		{
			int errorCode = jsonData.Get("sc").GetInt();
			WeakTipController.Create(LanguageManager.GetInstance().GetText(((LanguageBuildingErrorKey)errorCode) + string.Empty));
			if(fun != null) fun(jsonData);
		}
		/// <summary>
		/// If the touch system holds an object with a Building controller, that building is
		/// released with a null gesture.
		/// </summary>
		public void ReleaseReg()
		{
			if (MultiTouch.Instance.Reg != null && BaseBehavior.GetControllerObj<Building>(MultiTouch.Instance.Reg) != null)
				BaseBehavior.GetControllerObj<Building>(MultiTouch.Instance.Reg).OnRelease (null);
		}
	}
}
