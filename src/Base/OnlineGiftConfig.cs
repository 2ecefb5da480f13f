/*
 * One online gift row with its id, cooldown and reward, filled by Load.
 */
using UnityEngine;

namespace Base
{
	public class OnlineGiftConfig
	{
		public OnlineGiftConfig ()
		{

		}

		public void Load (JsonValue json)
		{
			Id = json.Get ("id").GetInt();
			// target is multiplied by 60, so 5 gives a Cd of 300, in the units of the current time
			// that OnlineGiftData adds it to.
			Cd = json.Get ("target").GetInt()*60;

			Reward = new RewardInfo ();
			Reward.InitInfo(JsonUtility.ToObjectFromJS(json.Get ("rewardInfo").GetString()));
		}

		public int Id { get; private set; }
		public int Cd { get; private set; }
		public RewardInfo Reward { get; private set; }
	}
}
