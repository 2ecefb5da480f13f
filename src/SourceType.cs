/// <summary>
/// 货币类型
/// </summary>
public enum SourceType
{
    /// <summary>
    /// Coin is 0, so an unset currency reads as coin.
    /// </summary>
    Coin = 0,			/// 金币/当地货币
    Diamond = 1,		/// diamond/平台币
    Experience = 2,		/// 经验值 
}
