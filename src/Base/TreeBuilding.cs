using System.Collections.Generic;

namespace Base
{
	/// <summary>
	/// Trees: a tap opens TreeTool; a drag started from the tool reaps, asks for help or uproots
	/// every tree it passes that allows it. A living tree adds environment, a dead one development.
	/// </summary>
	public class TreeBuilding : BuildingDefinition
	{
		private TreeOperateType operateType;
		private List<Building> dragList = new List<Building>();

		public TreeBuilding(LSharpBehavior behavior) : base(behavior)
		{
			typeId = 6;
		}

		/// <summary>
		/// Setting a new operation starts a new drag, so trees already passed count again.
		/// </summary>
		public TreeOperateType OperateType
		{
			get { return operateType; }
			set
			{
				if (value != TreeOperateType.None)
				{
					dragList.Clear();
				}
				operateType = value;
			}
		}

		public override BuildingData OnAwake(Building build, BuildingInfo info)
		{
			return new TreeBuildingData(build, info);
		}

		/// <summary>
		/// The data starts first, so the environment added here already matches the tree's state.
		/// </summary>
		public override void OnStart(Building build)
		{
			((TreeBuildingData)build.data).OnStart();
			base.OnStart(build);
		}

		public override BuildingTip AddTip(Building build)
		{
			return HudItemController.Instance.Create(build.TopAnchor, HUDItemType.TreeTip, () => build.PreTap(null)).GetLSharp<TreeBuildTip>();
		}

		/// <summary>
		/// A tree a friend has helped comes back to life on tap; any other tree opens the tool.
		/// </summary>
		public override void OnTap(Building build)
		{
			base.OnTap(build);
			TreeBuildingData data = (TreeBuildingData)build.data;
			if (data.Current == TreesState.WaitLive && !data.PrepareLive)
			{
				SendResurrectionCommand(build);
			}
			else
			{
				TreeTool.Instance.Open(build);
			}
		}

		public override void OnDragging(Building build)
		{
			base.OnDragging(build);
			TreeBuildingData data = build.data as TreeBuildingData;
			if (data == null || dragList.Contains(build))
			{
				return;
			}
			if (OperateType == TreeOperateType.Reap && data.Current == TreesState.Reap)
			{
				dragList.Add(build);
				data.Reap();
			}
			else if (OperateType == TreeOperateType.HelpMe && data.AllowHelp())
			{
				dragList.Add(build);
				data.HelpMe();
			}
			else if (OperateType == TreeOperateType.UpRoot && data.AllowUpRoot()
				&& RewardManager.Instance.CostCheck(RuleInfo<CostInfo>.Create(data.UprootItem), true))
			{
				dragList.Add(build);
				SendUprootCommand(build);
			}
		}

		protected override int GetEnvironment(Building build)
		{
			return GetEnvironment((TreeBuildingData)build.data);
		}

		protected override int GetDevelop(Building build)
		{
			return GetDevelop((TreeBuildingData)build.data);
		}

		/// <summary>
		/// Growing and ripe trees give the config's environment; anything else gives none.
		/// </summary>
		public int GetEnvironment(TreeBuildingData data)
		{
			return data.Current == TreesState.Growing || data.Current == TreesState.Reap ? data.build.config.Environment : 0;
		}

		/// <summary>
		/// Dead trees, helped or not, give the config's development; an uprooted tree gives none.
		/// </summary>
		public int GetDevelop(TreeBuildingData data)
		{
			return data.Current == TreesState.FeignDeath || data.Current == TreesState.WaitLive || data.Current == TreesState.Die ? data.build.config.Develop : 0;
		}

		/// <summary>
		/// fastType 1 spends one fertilizer, 0 spends diamonds; the reply's costInfo is charged.
		/// </summary>
		public void SendFastCommand(Building build, int fastType)
		{
			SocketNetCommand command = new SocketNetCommand(21015, (json) =>
			{
				RewardManager.Instance.ProcessCurrency(json, build.TopAnchor);
				((TreeBuildingData)build.data).Fast(fastType);
			}, null);
			JsonValue tree = new JsonValue();
			tree.Add("buildId", build.ID);
			tree.Add("operatorTime", GameManager.GetInstance().GetCurrentTime());
			JsonValue treeJson = JsonValue.Array();
			treeJson.Add(tree);
			command.AddField("build", treeJson);
			command.AddField("isSpeed", true);
			command.AddField("type", fastType);
			SocketDelayManager.Instance.SendDelay(command, false);
		}

		/// <summary>
		/// Sends the trees reaped in this drag with their next end times; a failure rolls each
		/// reap back.
		/// </summary>
		public void SendReapCommand()
		{
			if (dragList.Count == 0)
			{
				return;
			}
			List<Building> trees = new List<Building>(dragList);
			long operatorTime = GameManager.GetInstance().GetCurrentTime();
			JsonValue treeJson = JsonValue.Array();
			foreach (Building build in trees)
			{
				JsonValue tree = new JsonValue();
				tree.Add("buildId", build.ID);
				tree.Add("endTime", ((TreeBuildingData)build.data).GetNextEndTime(operatorTime));
				treeJson.Add(tree);
			}
			SocketNetCommand command = new SocketNetCommand(21015, (json) =>
			{
				JsonValue endJson = json.Get("endTime");
				for (int i = 0, max = endJson.GetLength(); i < max; i++)
				{
					Building build = BuildingManager.Instance.GetBuildingByID(endJson.Get(i).Get("buildId").GetInt());
					if (build != null)
					{
						((TreeBuildingData)build.data).ReapRight(endJson.Get(i).Get("endTime").GetLong());
					}
				}
			}, (json) => trees.ForEach(build => ((TreeBuildingData)build.data).ReapError()));
			command.AddField("build", treeJson);
			command.AddField("isSpeed", false);
			command.AddField("operatorTime", operatorTime);
			SocketDelayManager.Instance.SendDelay(command, false);
			dragList.Clear();
		}

		/// <summary>
		/// Asks friends to help the trees marked in this drag; a failure takes the marks back.
		/// </summary>
		public void SendHelpMeCommand()
		{
			if (dragList.Count == 0)
			{
				return;
			}
			List<Building> trees = new List<Building>(dragList);
			JsonValue idJson = JsonValue.Array();
			trees.ForEach(build => idJson.Add(build.ID));
			SocketNetCommand command = new SocketNetCommand(21019, null,
				(json) => trees.ForEach(build => ((TreeBuildingData)build.data).UnHelpMe()));
			command.AddField("buildIdList", idJson);
			SocketDelayManager.Instance.SendDelay(command, false);
			dragList.Clear();
		}

		private void SendUprootCommand(Building build)
		{
			SocketNetCommand command = new SocketNetCommand(21017, (json) => ((TreeBuildingData)build.data).Uproot(), null);
			command.AddField("buildId", build.ID);
			SocketDelayManager.Instance.SendDelay(command, false);
		}

		/// <summary>
		/// The tree grows again from now for one produce time.
		/// </summary>
		private void SendResurrectionCommand(Building build)
		{
			TreeBuildingData data = (TreeBuildingData)build.data;
			data.PrepareLive = true;
			JsonValue tree = new JsonValue();
			tree.Add("buildId", build.ID);
			tree.Add("endTime", GameManager.GetInstance().GetCurrentTime() + data.ResConfig.ProduceTime);
			SocketNetCommand command = new SocketNetCommand(21018, (json) => data.Resurrection(json.Get("endTime").GetLong()),
				(json) => data.PrepareLive = false);
			command.AddField("build", tree);
			SocketDelayManager.Instance.SendDelay(command, false);
		}
	}
}
