/// <summary>
/// 购买界面公用
/// </summary>
public enum BuyOperateType
{
    /// <summary>
    /// Starts at 1, so a default of 0 is neither Coin nor Diamond.
    /// </summary>
    Coin = 1,
    Diamond = 2
}
