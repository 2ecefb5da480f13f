/*
 * VIP text keys numbered 0 to 8 without gaps; vip_pay_again is the default.
 */
using UnityEngine;

public enum LanguageVipKeys
{
    vip_pay_again = 0,

    vip_soon_to_be = 1,

    vip_at_once_pay = 2,

    vip_total_pay = 3,

    vip_contain = 4,


    vip_env_add = 5,

    vip_friend_add = 6,

    vip_fans_add = 7,
    
    vip_buy_add = 8
}
