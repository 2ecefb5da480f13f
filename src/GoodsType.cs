/// <summary>
/// 商城商品种类
/// </summary>
public enum GoodsType
{
    /// <summary>
    /// Diamond is the 0 default, and values run 0 to 5 without gaps.
    /// </summary>
    Diamond = 0,
    Coin = 1,
    WeekCard = 2,
    MonthCard = 3,
    Fund = 4,

    Festival = 5
}
