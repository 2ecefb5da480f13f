/*
 * Trade island text keys numbered 0 to 13.
 */
using UnityEngine;

public enum LanguageTradeIslandKeys
{

    favor = 0,
    
	trade_island_order=1,
	
	trade_island_resource=2,
	
	trade_island_treasure=3,
	
	trade_island_get=4,
	
	trade_island_buy=5,
	
	trade_island_condition=6,
	
	task_completed=7,
	
	/// <summary>
	/// Shares its name with LanguageExploreKeys.get_reward, which is 3; separate enums, so no
	/// clash.
	/// </summary>
	get_reward=8,
	
	reward=9,

    trade_island_order_name = 10,

    trade_island_box = 11,

    trade_island_lock = 12,

    trade_island_cd_desc = 13

}
