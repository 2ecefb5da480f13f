namespace Base
{
    /// <summary>
    /// Leaderboard sent as "type" with request 21911. Numbering starts at 1, so the 0 default of
    /// RankPanelController.CurRankType differs from Level and the first tab click requests it.
    /// </summary>
    public enum RankType
    {
        Level = 1,
        Dev = 2,
        Ach = 3,
        Env = 4,
        Flower = 5
    }
}
