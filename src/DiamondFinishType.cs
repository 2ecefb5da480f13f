using UnityEngine;

/// <summary>
/// 使用钻石优先完成的类型
/// </summary>
public enum DiamondFinishType
{
    /// <summary>
    /// The finish produce.
    /// 工厂产能
    /// </summary>
    FinishProduce = 1,

    /// <summary>
    /// The finish shop upgrade.
    /// 跑商升级
    /// </summary>
    FinishShopUpgrade = 2,

    /// <summary>
    /// The finish shop construct.
    /// 跑商建造
    /// </summary>
    FinishShopConstruct = 3,

    /// <summary>
    /// The finish order fresh.
    /// 跑商订单
    /// </summary>
    FinishOrderFresh = 4,

    /// <summary>
    /// The finish building.
    /// 建筑升级 2任务的类型保持不变
    /// </summary>
    FinishBuilding = 5,

}
