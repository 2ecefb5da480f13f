/// <summary>
/// 弹出的奖励数据
/// </summary>
public enum RewardTitleType
{
    /// <summary>
    /// Values follow declared order, Box is 0.
    /// </summary>
    Box,/// "宝箱"
    Bind,///特殊的绑定
}
