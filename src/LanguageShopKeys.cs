using UnityEngine;
/// <summary>
/// 商店的key
/// </summary>
public enum LanguageShopKeys
{

	/// <summary>
    /// 免费
    /// </summary>
    shop_free = 0,

    /// <summary>
    /// 充值
    /// </summary>
    shop_recharge = 1,

    /// <summary>
    /// 充值赠送
    /// </summary>
    shop_recharge_reward = 2,
    
    /// <summary>
    /// 领取奖励
    /// </summary>
    shop_get_reward = 3,
    
    /// <summary>
    /// 已领取
    /// </summary>
    shop_reward_got = 4,
    
    /// <summary>
    /// 折扣
    /// </summary>
    shop_discount = 5,

    /// <summary>
    /// 永久限购
    /// </summary>
    shop_limit_forever = 6,

    /// <summary>
    /// 每日限购
    /// </summary>
    shop_limit_everyday = 7,

    /// <summary>
    /// 限时购买
    /// </summary>
    shop_limit_time = 8,

    /// <summary>
    /// 价格
    /// </summary>
    shop_price = 9,

	/// <summary>
	/// 获取订单失败
	/// </summary>
	shop_get_order_fail = 10,
	
	/// <summary>
	/// 支付失败
	/// </summary>
	shop_pay_fail = 11,
}
