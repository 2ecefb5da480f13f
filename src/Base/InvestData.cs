/*
 * Holds one invest card's server state, read from JSON: gift id, begin and end times, today's
 * claim flag and the reward.
 */
namespace Base
{
	public class InvestData
	{
		public bool TodayFinish;

		public InvestData (JsonValue json)
		{
			GiftId = json.Get ("giftId").GetString ();
			Begin = json.Get ("begin").GetLong ();
			End = json.Get ("end").GetLong ();
			// Only the value 1 counts as claimed today.
			TodayFinish = json.Get ("todayFinish").GetInt () == 1;
			Reward = RuleInfo<RewardInfo>.Create (json);
		}

		public string GiftId { get; private set; }

		public long Begin { get; private set; }

		public long End { get; private set; }

		public RewardInfo Reward { get; private set; }
	}
}
