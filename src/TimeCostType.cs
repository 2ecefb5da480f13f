/// <summary>
/// Each value selects which countdown a time cost applies to.
/// </summary>
public enum TimeCostType
{
    Produce = 1,                // 生产
    ShipUpgrade = 2,            // 船升级
    TradeShipCreate = 3,        // 商船建造
    TradeOrderRefresh = 4,      // 交易订单刷新
    WorldChatCD = 5,            // 世界广播的订单刷新时间
    TradeIslandOrder = 6,       // 兑换岛屿的订单CD
    TradeIslandRes = 7,         // 兑换岛屿资源
    TradeIslandTreasure = 8,    // 兑换岛屿宝藏
    /// <summary>
    /// PirateCD is 9; the order does not match how these features appear in the game.
    /// </summary>
    PirateCD = 9,               // 海盗CD
    RoleTask = 10,              // 角色任务
    CentreOrder = 11,           // 建设中心订单
}
