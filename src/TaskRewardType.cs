/// <summary>
/// 奖励类型
/// </summary>
public enum TaskRewardType
{
    /// <summary>
    /// Starts at 1; zero is not a reward.
    /// </summary>
    Res     = 1,    /// 资源奖励
    Build   = 2,    /// 建筑奖励
}
