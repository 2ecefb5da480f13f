/// <summary>
/// 单个任务请求类型
/// </summary>
public enum TaskRequestType
{
    /// <summary>
    /// Values are fixed and go to the server; 16 to 18 are not used, so do not reuse them by
    /// mistake.
    /// </summary>
    ReapCropsResource       = 1,            /// 引导用：收获空田产生玉米
    BuildCount              = 2,            /// 引导用：建造建造数量,为了方便读取更清晰而进行的枚举类型改变
    ProduceCrops            = 3,            /// 引导用：生产作物
    ReapCrops               = 4,            /// 引导用：收获作物
    FeedAnimal              = 5,            /// 喂动物
    ReapAnimal              = 6,            /// 收获动物
    ProduceByFactoryBuilding = 7,           /// 生产工厂建筑产品
    ReapProduceBuild        = 8,            /// 收获生产建筑的产品
    ExchangeTakeCoin        = 9,            /// 交易所获得金币
    TradeCompleted          = 10,           /// 完成一次商船交易次数
    CreateShip              = 11,           /// 创建船的次数
    PlayerLevel             = 12,           /// 玩家升级
    GetAnimal               = 13,           /// 获得某一种动物
    LoadingBox              = 14,           /// 完成装货
    DeliverGoods            = 15,           /// 完成送货
    /// <summary>
    /// The value jumps from 15 to 19.
    /// </summary>
    EnvValue                = 19,           /// 更新环境积分
    SendFlower              = 20,           /// 赠送玫瑰
    GetFlower               = 21,           /// 收到玫瑰
    CompletedExplore        = 22,           /// 完成探索
    ExploreHelp             = 23,           /// 完成探索助力
    ExploreBox              = 24,           /// 探索日常领取
    ExplorePirate           = 25,           /// 探索海盗清除
    TradeIslandFavor        = 26,           /// 岛屿好感度
    CostDiamond             = 27,           /// 消耗钻石
    RoleLv                  = 28,           /// 角色升级
    RoleWork                = 29,           /// 角色忙碌
    AirshipRound            = 30,           /// 热气球次数
    /// <summary>
    /// Counts a stock level rather than counting events.
    /// </summary>
    ResCount                = 31,           /// 指定资源数量
    CentreFly               = 32,           /// 建设中心完成飞行次数
    BindFaceBook            = 33,           /// 绑定FACEBOOK
}
