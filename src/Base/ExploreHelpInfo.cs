/*
 * Parses a help event's id, cost and reward from JSON; its position comes from the caller, not
 * from this JSON.
 */
using UnityEngine;

namespace Base {
	public class ExploreHelpInfo {
		public int ID {get; protected set;}
		public Vector3 Pos {get; protected set;}
		public CostInfo Cost {get; private set;}
		public RewardInfo Reward {get; private set;}

		public ExploreHelpInfo(JsonValue json, Vector3 pos) {
			ID = json.Get("exploreHelpId").GetInt();
			Pos = pos;
			Cost = new CostInfo();
			Cost.InitInfo(json.Get("exploreHelpCost"));
			Reward = new RewardInfo();
			Reward.InitInfo(json.Get("exploreHelpReward"));
		}
	}
}
