/*
 * Airship text keys numbered 0 to 10 without gaps; airship_restart is 0, so it is the default
 * value.
 */
using UnityEngine;

/// <summary>
/// 飞艇的key
/// </summary>
public enum LanguageAirShipKeys
{
    airship_restart = 0,

    airship_deliver = 1,

    airship_total_time = 2,
    
    airship_remain_times = 3,
    
    airship_put_goods = 4,
        
    airship_ask_help = 5,
    
	airship_tips_restart=6,
	
	airship_tips_help_times = 7,
	
    airship_title = 8,

    airship_desc = 9,

    airship_start = 10,
}
