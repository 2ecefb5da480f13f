/// <summary>
/// 商船状态
/// </summary>
public enum TradePortState
{
    /// <summary>
    /// Numbering is fixed; Trading (8) is the last state.
    /// </summary>
    None = 0,                   //空置状态
    Closed = 1,                 //关闭状态
    Trash = 2,                  //拆除状态
    /// <summary>
    /// The value is named locked while its comment says unlocked; go by the name in code.
    /// </summary>
    Locked = 3,                 //解锁状态
    Free = 4,                   //自由状态
    CreateShip = 5,             //建造商船状态
    RefreshTradeOrder = 6,      //刷新交易订单
    Standby = 7,                // 待命状态
    Trading = 8,                // 交易中状态
}
