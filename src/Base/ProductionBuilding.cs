/*
 * Handles taps, production, harvesting, speed-up and queue unlocking for production buildings.
 * Every method treats build.data as a ProductionBuildingData. A tap dispatches to an overridable
 * hook for each production state. Produce and reap requests are gathered into a dictionary keyed
 * by building, written into one socket command and sent through SocketDelayManager. Their success
 * handlers apply the server reply to each building's data and fire task events. Speed-up and
 * unlock requests must first pass a cost check, and subclasses handle completion replies through
 * CompleteSuccess.
 */
using System.Collections.Generic;

namespace Base
{
	public abstract class ProductionBuilding : BuildingDefinition
	{
		protected ProductionBuilding(LSharpBehavior behavior) : base(behavior) { }

		/// <summary>
		/// Set to the tapped building's ID before any state hook runs, so overrides can read which
		/// building was tapped.
		/// </summary>
		protected int clickBuildId;
		
		/// <summary>
		/// The base returns no data, yet every method here casts build.data to
		/// ProductionBuildingData, so a building's data must be of that type.
		/// </summary>
		public override BuildingData OnAwake(Building build, BuildingInfo info)
		{
			return null;
		}

		public override void OnStart(Building build)
		{
			base.OnStart(build);

			// The data recalculates its times, registers its actions and then starts;
			// ProduceSuccess repeats the calculate-then-start step after a new end time arrives.
			ProductionBuildingData data = (ProductionBuildingData) build.data;
			data.CalculateTime();
			data.AddAction();
			data.OnStart();
		}
		
		public override void OnTap(Building build)
		{
			base.OnTap(build);

			clickBuildId = build.ID;
			ProductionBuildingData data = (ProductionBuildingData)build.data;
			switch (data.CurrentState)
			{
				case ProductionState.Idle:
					OnIdle(build);
					break;
				case ProductionState.Busy:
					OnBusy(build);
					break;
				case ProductionState.Full:
					OnFull(build);
					break;
				case ProductionState.Finish:
					OnFinish(build);
					break;
			}
		}

		public override BuildingEffect BindingEffect(Building build)
		{
			return new ProductionEffect(build);
		}

		/// <summary>
		/// Of the default hooks only the idle one gives feedback; busy, full and finished taps do
		/// nothing unless a subclass overrides them.
		/// </summary>
		protected virtual void OnIdle(Building build)
		{
			build.PlayClickAnimation(null);
		}
		
		protected virtual void OnBusy(Building build)
		{
		}

		protected virtual void OnFull(Building build)
		{
		}

		protected virtual void OnFinish(Building build)
		{
		}

		/// <summary>
		/// fastType 0 is the paid path: the remaining countdown is priced as an amount of item 102,
		/// and completion is sent only if that cost check passes and, for non-field buildings, the
		/// warehouse has room for the front entry's ProduceNum. Any other fastType completes field
		/// buildings directly and does nothing for the rest. An empty queue is only logged.
		/// </summary>
		public virtual void OnComplete(Building build, int fastType)
		{
			ProductionBuildingData data = (ProductionBuildingData)build.data;
			if (data.ProduceQueue.Count > 0)
			{
				if (fastType == 0)
				{
					int needDiamond = TimeCostManager.Instance.GetDiamondNumByTime(TimeCostType.Produce, data.CountDown);
                    bool complete = RewardManager.Instance.CostCheck(RuleInfo<CostInfo>.Create(KnapsackItem.Create(102, needDiamond)), true,
						() => 
					{
						ResourcesConfig config = ResourcesManager.Instance.GetResourcesConfigById(data.ProduceQueue.Peek().resID);
						bool result = IsField(build.config.Id) || WarehouseManager.Instance.CheckSpace(KnapsackItem.Create(config.Id, config.ProduceNum), true);
						if (result)
						{
							SendCompleteCommand(build, fastType);
						}
					});
					if (complete)
					{
						ResourcesConfig config = ResourcesManager.Instance.GetResourcesConfigById(data.ProduceQueue.Peek().resID);
						bool result = IsField(build.config.Id) || WarehouseManager.Instance.CheckSpace(KnapsackItem.Create(config.Id, config.ProduceNum), true);
						if (result)
						{
							SendCompleteCommand(build, fastType);
						}
					}
				}
				else if (IsField(build.config.Id))
				{
					SendCompleteCommand(build, fastType);
				}
			}
			else
			{
				BJDebug.LogCR(this, string.Format("buildId:{0}, configId:{1}, 生产队列为空，无法加速", build.ID, build.config.Id));
			}
		}

		public void SendProduceCommand(Building build, int resId)
		{
			Dictionary<Building, int> productionDic = new Dictionary<Building, int>();
			productionDic.Add(build, resId);
			SendProduceOperateCommand(ProduceOperateType.Produce, productionDic);
		}

		protected void SendProduceCommand(List<Building> buildList, int resId)
		{
			Dictionary<Building, int> productionDic = new Dictionary<Building, int>();
			int i = 0;
			for (int length = buildList.Count; i < length; ++i)
			{
				// Dictionary keys must be unique, so a building listed twice is logged and skipped
				// instead of making Add throw.
				if (productionDic.ContainsKey(buildList[i]))
				{
					BJDebug.LogError("重复播种!");
				}
				else
				{
					productionDic.Add(buildList[i], resId);
				}
			}
			SendProduceOperateCommand(ProduceOperateType.Produce, productionDic);
		}

		protected void SendReapCommand(Building build)
		{
			Dictionary<Building, int> productionDic = new Dictionary<Building, int>();
			productionDic.Add(build, 0);
			SendProduceOperateCommand(ProduceOperateType.Reap, productionDic);
		}

		/// <summary>
		/// buildList must hold no duplicates: this overload has no check, and Dictionary.Add throws
		/// on a repeated key.
		/// </summary>
		protected void SendReapCommand(List<Building> buildList)
		{
			Dictionary<Building, int> productionDic = new Dictionary<Building, int>();
			int i = 0;
			int length = buildList.Count;
			for(; i < length; ++i)
				productionDic.Add(buildList[i], 0);
			SendProduceOperateCommand(ProduceOperateType.Reap, productionDic);
		}

		/// <summary>
		/// Produce and reap both use command 21004 and are told apart by the "type" field. Both
		/// also carry the EnvManager environment, develop and productivity values. Any other type
		/// is logged and nothing is sent.
		/// </summary>
		private void SendProduceOperateCommand(ProduceOperateType type, Dictionary<Building, int> productDic)
		{
			SocketNetCommand command = null;

			JsonValue buildIdJson = JsonValue.Array();
			JsonValue seedJson = JsonValue.Array();
			switch (type)
			{
			case ProduceOperateType.Produce:
				command = new SocketNetCommand(21004, ProduceSuccess, ProduceFail);
				
				foreach(KeyValuePair<Building, int> pair in productDic)
				{
					JsonValue json = new JsonValue();
					json.Add("buildId", pair.Key.ID);
					json.Add("resource", pair.Value);
					ProductionBuildingData productData = (ProductionBuildingData)pair.Key.data;
					ResourcesConfig config = ResourcesManager.Instance.GetResourcesConfigById(pair.Value);
					long operaTime = 0;
					// For typeId 2 the operation time is set back to the start of the running
					// cycle: EndTime 5000 with ProduceTime 300 sends 4700, and an EndTime of 0 or
					// less sends 0. Other types send the current game time.
					if (typeId == 2)
					{
						operaTime = (productData.EndTime > 0) ? productData.EndTime - config.ProduceTime : 0;
					}
					else
					{
						operaTime = GameManager.GetInstance().GetCurrentTime();
					}
					json.Add("operaTime", operaTime);
					json.Add("endTime", productData.EndTime);
					buildIdJson.Add(json);
				}
				command.AddField("resProduce", buildIdJson);
				break;
			case ProduceOperateType.Reap:
				List<Building> buildList = new List<Building>();
				foreach(Building build in productDic.Keys)
				{
					ProductionBuildingData productData = (ProductionBuildingData)build.data;
					buildIdJson.Add(build.ID);
					// buildIdList and seedList are parallel arrays; sending 0 when the backCell
					// resource is not 1025 keeps their positions aligned.
					seedJson.Add((productData.backCell.resID == 1025) ? productData.seed : 0);
					buildList.Add(build);
				}
				// The fail callback captures the reaped buildings so CollectFail can roll each one
				// back.
				command = new SocketNetCommand(21004, CollectSuccess, (JsonValue failJson) => CollectFail(failJson, buildList));
				
				command.AddField("buildIdList", buildIdJson);
				command.AddField("seedList", seedJson);
				command.AddField("operateTime", GameManager.GetInstance().GetCurrentTime());
				WarehouseManager.Instance.CacheReward.GetItems().Clear();
				break;
			default:
				BJDebug.LogCR(this, "添加相应生产建筑操作代码!");
				return;
			}
			command.AddField("env", EnvManager.Instance.EnvResult);
			command.AddField("dev", EnvManager.Instance.Develop);
			command.AddField("eff", EnvManager.Instance.Productivity);
			
			if (command != null)
			{
				command.AddField("type", (int)type);
				SocketDelayManager.Instance.SendDelay(command, false);
			}
		}
		
		/// <summary>
		/// The server gives each listed building a new end time; its data recalculates, stops
		/// ticking and restarts before the produce task event fires.
		/// </summary>
		private void ProduceSuccess(JsonValue json)
		{
			JsonValue resJson = json.Get("resourceInfo");
			int buildId = 0;
			for (int i = 0, length = resJson.GetLength(); i < length; i++)
			{
				JsonValue itemJson = resJson.Get(i);
				buildId = itemJson.Get("buildId").GetInt();
				Building build = BuildingManager.Instance.GetBuildingByID(buildId);
				ProductionBuildingData data = (ProductionBuildingData)build.data;
				data.EndTime = itemJson.Get("time").GetLong();
				data.CalculateTime();
				data.StopTick();
				data.OnStart();

				TaskEventManager.Instance.OnProduce(buildId);
			}
		}
		
		private void ProduceFail(JsonValue json)
		{
			WeakTipController.Create(string.Format("Produce Error:{0}", json.Get("sc").GetString()));
		}
		
		/// <summary>
		/// Currency is processed once for the whole reply. Each gain entry then grants its resource
		/// count plus item 100003 equal to the resource's Exp.
		/// </summary>
		private void CollectSuccess(JsonValue json)
		{
			JsonValue resGainJson = json.Get("resourceGainInfo");
			int buildId;
            int resId;
            int resNum = 0;
			
			RewardManager.Instance.ProcessCurrency(json, null);

			ulong seed = 0;

			for (int i = 0, length = resGainJson.GetLength(); i < length; i++)
			{
				JsonValue itemJson = resGainJson.Get(i);
				buildId = itemJson.Get("buildId").GetInt();
				resId = itemJson.Get("resource").GetInt();
				resNum = itemJson.Get("num").GetInt();

				Building build = BuildingManager.Instance.GetBuildingByID(buildId);

				seed = (build.data as ProductionBuildingData).seed;

				KnapsackManager.Instance.Reward(resId, resNum);
				KnapsackManager.Instance.Reward(100003, ResourcesManager.Instance.GetResourcesConfigById(resId).Exp);

				// A non-zero building seed gives one extra roll from a BJRandom seeded with it. A
				// value at or below FestivalReapExtraRate grants one item 1026 and shows a tip;
				// with a rate of 0.2, a roll of 0.15 grants the item and 0.25 does not.
				if (seed != 0UL)
				{
					BJRandom random = new BJRandom(seed);
					double value = random.NextDouble();
					double festivalReapRate = GameConfigValuesManager.Instance.GetValue("FestivalReapExtraRate").GetDouble();
					BJDebug.LogCG("seed : " + seed + "， rate : " + value + ",FestivalReapExtraRate: " + festivalReapRate);

					if (value <= festivalReapRate)
					{
						KnapsackManager.Instance.Reward(1026, 1);
						WeakTipController.Create(string.Format(LanguageTool.GetText("reward_list_title"), LanguageTool.GetText(GlobalFormat.KnapsackItemFormat(1026))));
					}
				}

				TaskEventManager.Instance.OnReapResources(resId, resNum);
				TaskEventManager.Instance.OnReap(buildId);
			}

		}

		/// <summary>
		/// Code 1213 opens the warehouse-full dialog and any other code shows a short tip. Every
		/// building in the request is then rolled back, which needs its data to be
		/// FarmBuildingData.
		/// </summary>
		private void CollectFail(JsonValue json, IEnumerable<Building> buildList)
		{
			int sc = json.Get("sc").GetInt();
			if (sc == 1213)
			{
				ConfirmDlg.CreateConfirm(null, null, LanguageTool.GetText(LanguageWarehouseKeys.warehouse_full));
			}
			else
			{
				WeakTipController.Create(string.Format("Collect Error:{0}", sc));
			}

			foreach (Building build in buildList)
			{
				(build.data as FarmBuildingData).FallBackCollect();
			}
		}

		/// <summary>
		/// The price comes from the config for the current QueueCount, and the request goes out
		/// only if CostCheck passes.
		/// </summary>
		public void SendUnlockCommand(Building build)
		{
			int queueCount = ((ProductionBuildingData) build.data).QueueCount;
			CostInfo costInfo = new CostInfo();
			costInfo.AddItem(KnapsackItem.Create(102, build.config.GetDiamondByQueue(queueCount)));
			if (RewardManager.Instance.CostCheck(costInfo, true, null))
			{
				SocketNetCommand command = new SocketNetCommand(21005, UnlockSuccess, UnlockFail);
				command.AddField("buildId", build.ID);
				SocketDelayManager.Instance.SendDelay(command, false);
			}
		}
		
		private void UnlockSuccess(JsonValue json)
		{
			Building build = BuildingManager.Instance.GetBuildingByID(json.Get("buildId").GetInt());
			ProductionBuildingData data = (ProductionBuildingData) build.data;
			data.QueueCount = json.Get("queueCount").GetInt();
            
			RewardManager.Instance.ProcessCurrency(json, null);
		}
		
		private void UnlockFail(JsonValue json)
		{
			WeakTipController.Create(string.Format("Unlock Error:{0}", json.Get("sc").GetString()));
		}

		/// <summary>
		/// Peeks the queue, so it needs a non-empty ProduceQueue, which OnComplete checks first. If
		/// the current time has already reached the front entry's end time, only a log is written
		/// and no request is sent.
		/// </summary>
		protected void SendCompleteCommand(Building build, int fastType)
		{
			long endTime = (build.data as ProductionBuildingData).ProduceQueue.Peek().endTime;
			long operaTime = GameManager.GetInstance().GetCurrentTime();
			if (operaTime >= endTime)
			{
				BJDebug.LogCR(this, string.Format("buildId:{0},config:{1},operaTime >= endTime", build.ID, build.config.Id));
				return;
			}
			SocketNetCommand command = new SocketNetCommand(21006, CompleteSuccess, CompleteFail);
			command.AddField("buildId", build.ID);
			command.AddField("time", endTime);
			command.AddField("operatorTime", operaTime);
			command.AddField("type", fastType);
			SocketDelayManager.Instance.SendDelay(command, false);
		}

		protected abstract void CompleteSuccess(JsonValue json);
		private void CompleteFail(JsonValue json)
		{
			WeakTipController.Create(string.Format("Complete Error:{0}", json.Get("sc").GetString()));
		}
		
		/// <summary>
		/// True only for config ID 2000; these buildings skip warehouse checks and can complete
		/// with a non-zero fastType.
		/// </summary>
		public static bool IsField(int configID)
		{
			return configID == 2000;
		}
	}
}
