/*
 * Holds one login reward entry parsed from JSON: its ids, the day it belongs to, its group and its
 * reward.
 */
namespace Base
{
	public class LoginConfig
	{
		public LoginConfig ()
		{
		}

		public void Load (JsonValue json)
		{
			ID = json.Get ("id").GetInt ();
			Day = json.Get ("day").GetInt ();
			ActiveID = json.Get ("activeId").GetInt ();
			GroupId = json.Get ("groupId").GetInt ();

			// The reward arrives as a JSON string inside the record, so it is parsed again before
			// RewardInfo reads it.
			JsonValue rewardJs = JsonUtility.ToObjectFromJS (json.Get ("rewardInfo").GetString ());
			Reward = new RewardInfo ();
			Reward.InitInfo (rewardJs);
		}

		public int ID { get; private set; }

		public int ActiveID { get; private set; }

		public int Day { get; private set; }

		public int GroupId { get; private set; }

		public RewardInfo Reward { get; private set; }
	}
}
