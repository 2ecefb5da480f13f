/// <summary>
/// 商城tab种类
/// </summary>
public enum MallType
{
    /// <summary>
    /// Gift is 1, so the 0 default names no tab.
    /// </summary>
    Gift = 1,
    Vip = 2
}
