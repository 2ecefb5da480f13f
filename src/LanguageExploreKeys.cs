/*
 * Explore text keys numbered 0 to 5 without gaps.
 */
using UnityEngine;

public enum LanguageExploreKeys
{
	explore_box_not_exist=0,
	
	explore_reward=1,
	
	explore_help=2,
	
	get_reward=3,
	
	explore_start_crusade=4,
	
	explore_crusade_time=5

}
