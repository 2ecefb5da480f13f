/// <summary>
/// 奖励类型
/// </summary>
public enum RewardType
{
    /// <summary>
    /// Starts at 1; zero is not a reward type.
    /// </summary>
    Normal 	= 1, 	//普通 动态效果
    Super 	= 2, 	//大奖 换场景动效
    Res 	= 3,	//抽屉格
    Build 	= 4,	//建筑解锁动效
}
