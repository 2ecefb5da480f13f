/// <summary>
/// 排行榜多语言的key
/// </summary>
public enum LanguageRankKeys
{
    /// <summary>
    /// Passed to LanguageManager.GetText, these names match table rows in any letter case.
    /// </summary>
    rank_value,

    rank_title,

    rank_broadcast,

    rank_level_format,

    out_of_rank,
}
