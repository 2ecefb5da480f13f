/// <summary>
/// Two enums, with values 0–2 and 0–4, both starting at zero.
/// </summary>
public enum ShipStatus
{
    Lock 		= 0,
    Unlock 		= 1,
    Upgrading 	= 2
}

public enum ShopType
{
    BuyDiamond 		= 0,
    BuyCoin 		= 1,
    RechargeReward 	= 2,
    Limit 			= 3,
    Vip 			= 4
}
