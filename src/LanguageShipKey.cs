/*
 * Ship text keys numbered 0 to 9 without gaps; ship_build is the default.
 */
using UnityEngine;

public enum LanguageShipKey
{
	ship_build=0,
	
	ship_lock=1,
	
	ship_lock_desc=2,
	
	ship_use=3,
	
	ship_coin_pro=4,
	
	ship_exp_pro=5,
	
	ship_transport=6,
	
	ship_create_time=7,
	
	ship_refresh_time=8,
	
	ship_transport_unit=9
	


}
