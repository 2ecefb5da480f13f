/*
 * Parses a pirate event from JSON and tracks whether it is still valid, when its crusade ends and
 * whether the current player may still join it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Base {
	public class ExplorePirateInfo {
		public string ID {get; private set;}
		public int ConfigID {get; private set;}
		public OceanType Ocean {get; private set;}
		public Vector3 Pos {get; protected set;}
		public long InvalidTime {get; private set;}
		public RewardInfo Reward {get; private set;}
		public List<int> RoleList {get; private set;}
		public bool IsSelf {get; private set;}
		public long CrusadeEndTime {get; private set;}

		public ExplorePirateInfo(JsonValue json) {
			ID = json.Get("id").GetString();
			ConfigID = json.Get("configId").GetInt();
			Ocean = (OceanType)json.Get("mapType").GetInt();
			Pos = new Vector3(json.Get("x").GetFloat(), 0, json.Get("y").GetFloat());
			// The reward is built from the whole pirate entry, not from a nested field.
			Reward = RuleInfo<RewardInfo>.Create(json);
			RoleList = new List<int>();
			JsonValue obj = json.Get("heroList");
			for (int i=0; i<obj.GetLength(); i++) {
				RoleList.Add(obj.Get(i).GetInt());
			}
			// An isWorld value of 0 marks the pirate as the player's own.
			IsSelf = json.Get("isWorld").GetInt() == 0;
			InvalidTime = json.Get("invalidTime").GetLong();

			CrusadeEndTime = json.Get("crusadeEndTime").GetLong();

			JsonUtility.CopyJsonToStrList(json.Get("gpIds"), gpIds);
		}

		/// <summary>
		/// Assigning roles restarts the crusade timer from now: with a current time of 1000 and a
		/// pirate time of 300 for this config, CrusadeEndTime becomes 1300.
		/// </summary>
		public void SetRoleList(List<int> roleList) {
			RoleList = roleList;
			CrusadeEndTime = GameManager.GetInstance().GetCurrentTime() + WorldMapManager.Instance.GetPirateTime(ConfigID);
		}

		/// <summary>
		/// A pirate with any assigned roles stays valid past InvalidTime; only a pirate with no
		/// roles expires.
		/// </summary>
		public bool IsSave() {
			if (RoleList.Count > 0) return true;
			return InvalidTime > GameManager.GetInstance().GetCurrentTime();
		}

		private List<string> gpIds = new List<string>();
		/// <summary>
		/// True only while the pirate is valid, fewer players than CRUSADE_WORLD_PIRATE_TIMES are
		/// listed in gpIds, and this player is not one of them.
		/// </summary>
		public bool ActiveEnable() {
			return IsSave() 
				&& gpIds.Count < WorldMapManager.Instance.CRUSADE_WORLD_PIRATE_TIMES 
					&& !gpIds.Contains(PlayerInfo.GetInstance().GetGpId());
		}
	}
}
