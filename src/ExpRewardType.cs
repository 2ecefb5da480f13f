using UnityEngine;

/// <summary>
/// 经验奖励类型.
/// Exp reward type.
/// </summary>
public enum ExpRewardType
{
	/// <summary>
	/// The normal.
	/// </summary>
	Normal=1,
				
	/// <summary>
	/// The reward.
	/// </summary>
	Reward=2,
}
