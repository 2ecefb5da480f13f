/// <summary>
/// 市政厅的key
/// </summary>
public enum LanguageCityhallKeys
{
    /// <summary>
    /// 当前积分
    /// </summary>
    cityhall_now_point = 0,

    /// <summary>
    /// 刷新
    /// </summary>
    cityhall_refresh = 1,

    /// <summary>
    /// 刷新提示
    /// </summary>
    cityhall_refresh_tip = 2,

    /// <summary>
    /// 积分不足
    /// </summary>
    cityhall_not_enough_point = 3,

    /// <summary>
    /// 已经兑换
    /// </summary>
    cityhall_already_exchange = 4,

    /// <summary>
    /// 奖章
    /// </summary>
    cityhall_medal_title = 5,
}
