// 物品状态
public enum ExchangeState
{
    /// <summary>
    /// Free is the 0 default, and states are numbered in listed order.
    /// </summary>
    Free = 0,       // 未交易
    Lock = 1,       // 锁定
    OnSale = 2,     // 出售中
    SoldOut = 3     // 卖出
}
