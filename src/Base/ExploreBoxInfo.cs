/*
 * Parses one treasure box entry from server JSON and tells whether it is still valid and whether
 * the current player may still open it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Base {
	public class ExploreBoxInfo {
		public string ID {get; private set;}
		public OceanType Ocean {get; private set;}
		public Vector3 Pos {get; protected set;}
		public bool IsSelf {get; private set;}
		public long InvalidTime {get; private set;}

		public ExploreBoxInfo(JsonValue json, bool isSelf) {
			ID = json.Get("id").GetString();
			IsSelf = isSelf;
			// The JSON y value becomes the z axis; height is always 0.
			Pos = new Vector3(json.Get("x").GetFloat(), 0, json.Get("y").GetFloat());
			InvalidTime = json.Get("invalidTime").GetLong();

			// gpIds is created by its field initializer, which runs before this constructor body,
			// so the copy has a list to fill.
			JsonUtility.CopyJsonToStrList(json.Get("gpIds"), gpIds);
		}

		public void SetPos(OceanType ocean, Vector3 pos) {
			Ocean = ocean;
			Pos = pos;
		}

		public bool IsSave() {
			return InvalidTime > GameManager.GetInstance().GetCurrentTime();
		}

		private List<string> gpIds = new List<string>();
		/// <summary>
		/// True only while the box is unexpired, fewer players than OPEN_WORLD_BOX_TIMES have
		/// opened it, and this player's gp id is not among them.
		/// </summary>
		public bool ActiveEnable() {
			return IsSave() 
				&& gpIds.Count < WorldMapManager.Instance.OPEN_WORLD_BOX_TIMES 
					&& !gpIds.Contains(PlayerInfo.GetInstance().GetGpId());
		}
	}
}
