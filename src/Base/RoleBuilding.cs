/*
 * Type-4 role building that keeps a role's level and tasks in RoleBuildingData and sends server
 * requests to fetch task info, start, finish, pay to finish and upgrade. Its environment grows by
 * a per-level step that is read from config once in the constructor. The same step is added to
 * EnvManager on each successful upgrade. A tap first makes sure task info is loaded, and both
 * finish paths fetch task info again afterwards.
 */
using UnityEngine;
using System;

namespace Base
{
	public class RoleBuilding : BuildingDefinition
	{
		private int roleBuildAddEnv;
		
		public RoleBuilding(LSharpBehavior behavior) : base(behavior)
		{
			typeId = 4;
			roleBuildAddEnv = GameConfigValuesManager.Instance.GetIntValue("RoleBuildAddStep");
		}
		
		public override BuildingData OnAwake(Building build, BuildingInfo info)
		{
			return new RoleBuildingData(build, info);
		}

		public override void OnStart(Building build)
		{
			base.OnStart(build);
			RoleBuildingData data = (RoleBuildingData)build.data;
			if (!GlobalConfig.isVisitModel)
			{
				FriendManager.Instance.AddNpcFriend(build.config.Id.ToString(), build.config.Name);
			}
			data.OnStart();
			// A newly created building plays the upgrade animation and grants the reward
			// configured for its config ID and level.
			if (build.JustCreate)
			{
				data.PlayUpgradeAni();
				RewardInfo info = RoleRewardManager.Instance.GetRewardInfo(data.ConfigId, data.Level);
				RewardManager.Instance.ProcessCurrency(info, null);
			}
		}
		
		public override BuildingTip AddTip(Building build)
		{
			if (GlobalConfig.isVisitModel)
				return null;
			return HudItemController.Instance.Create(build.TopAnchor, HUDItemType.RoleTip, () => build.PreTap(null)).GetLSharp<RoleBuildTip>();
		}

		public override void OnTap(Building build)
		{
			RoleBuildingData data = (RoleBuildingData) build.data;
			// With no task info the tap is put off: the info is fetched and OnTap is called again
			// from the reply, so base handling runs only once, on the second pass.
			if (!data.HasTaskInfo())
			{
				SendGetTaskInfo(build, () => OnTap(build));
				return;
			}
			base.OnTap(build);
			BJDebug.LogCG(this, data.Current.ToString());
			// Any state other than Idle or Work is treated as finished and sends the finish
			// request.
			if (data.Current == RoleState.Idle)
			{
				RolePanelController.Create(data);
				build.PlayClickAnimation(null);
			}
			else if (data.Current == RoleState.Work)
				RoleTaskPanelController.Create().Set(data);
			else
				SendFinishTask(build);
		}

		public override BuildingEffect BindingEffect(Building build)
		{
			return new RoleEffect(build);
		}

		protected override int GetEnvironment(Building build)
		{
			return GetRoleEnv((RoleBuildingData) build.data);
		}

		public int GetRoleEnv(RoleBuildingData data)
		{
			return GetRoleEnvByLevel(data.build, data.Level);
		}

		public int GetRoleNextEnv(RoleBuildingData data)
		{
			return GetRoleEnvByLevel(data.build, data.Level + 1);
		}

		/// <summary>
		/// The config base plus one step per level above 1, or 0 past the max level. Base 10, step
		/// 5 and level 3 give 10 + 2*5 = 20, so GetRoleNextEnv returns 0 at the max level.
		/// </summary>
		private int GetRoleEnvByLevel(Building build, int level)
		{
			int env = 0;
			if (level <= build.config.GetRoleMaxLevel())
				env = build.config.Environment + (level - 1) * roleBuildAddEnv;
			return env;
		}

		/// <summary>
		/// onSuccess may be null; the reply's taskInfo is loaded into the data before it runs.
		/// </summary>
		public void SendGetTaskInfo(Building build, EventNotificationCenter.Callback onSuccess)
		{
			RoleBuildingData roleData = (RoleBuildingData) build.data;
			SocketNetCommand command = new SocketNetCommand(21506, (json) =>
			{
				roleData.LoadTaskInfo(json.Get("taskInfo"));
				if (onSuccess != null)
					onSuccess();
			});
			command.AddField("buildId", build.ID);
			command.AddField("taskInfo", RoleWorkManager.Instance.GetTaskInfoListJson(roleData));
			SocketDelayManager.Instance.SendDelay(command, false);
		}

		public void SendGetTask(Building build, int workID)
		{
			SocketNetCommand command = new SocketNetCommand(21502, (json) =>
			{
				((RoleBuildingData) build.data).StartWork(workID, json.Get("endTime").GetLong());
				RewardManager.Instance.ProcessCurrency(json, null);
				TaskEventManager.Instance.OnRoleWork(build.config.Id, workID);
			});
			command.AddField("buildId", build.ID);
			command.AddField("jobId", workID);
			command.AddField("startTime", GameManager.GetInstance().GetCurrentTime());
			SocketDelayManager.Instance.SendDelay(command, false);
		}

		/// <summary>
		/// The free finish (21503) and the paid one (21505) follow the same steps: process currency
		/// at the building, complete the data with the paid flag set only for 21505, then refresh
		/// task info with no callback.
		/// </summary>
		public void SendFinishTask(Building build)
		{
			SocketNetCommand command = new SocketNetCommand(21503, (json) =>
			{
				RewardManager.Instance.ProcessCurrency(json, build.transform);
				((RoleBuildingData) build.data).Complete(false);
				SendGetTaskInfo(build, null);
			});
			command.AddField("buildId", build.ID);
			SocketDelayManager.Instance.SendDelay(command, false);
		}

		public void SendUpgradeRole(Building build)
		{
			SocketNetCommand command = new SocketNetCommand(21504, (json) =>
			{
				EnvManager.Instance.AddEnvironment(roleBuildAddEnv);
				HudItemController.Instance.CreateEnvTip(build.transform, true, roleBuildAddEnv);
				RewardManager.Instance.ProcessCurrency(json, null);
				RoleBuildingData data = (RoleBuildingData) build.data;
				data.Upgrade();
				data.PlayUpgradeAni();
			});
			command.AddField("buildId", build.ID);
			SocketDelayManager.Instance.SendDelay(command, false);
		}

		public void SendDiamondFinsh(Building build)
		{
			SocketNetCommand command = new SocketNetCommand(21505, (json) =>
			{
				RewardManager.Instance.ProcessCurrency(json, build.transform);
				((RoleBuildingData) build.data).Complete(true);
				SendGetTaskInfo(build, null);
			});
			command.AddField("buildId", build.ID);
			command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
			SocketDelayManager.Instance.SendDelay(command, false);
		}
	}
}
