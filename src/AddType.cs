/// <summary>
/// Add type.
/// 1 搜索 2 推荐 3 粉丝
/// </summary>
public enum AddType
{
    /// <summary>
    /// The search.
    /// </summary>
    Search = 1,

    /// <summary>
    /// The recommend.
    /// </summary>
    Recommend = 2,

    /// <summary>
    /// The fans.
    /// </summary>
    Fans = 3
}
