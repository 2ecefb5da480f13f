namespace Base
{
    /// <summary>
    /// Localization keys for the leaderboard texts; LanguageTool looks each name up as the key.
    /// </summary>
    public enum LanguageRankKeys
    {
        rank_value,
        rank_title,
        rank_broadcast,
        rank_level_format,
        out_of_rank
    }
}
