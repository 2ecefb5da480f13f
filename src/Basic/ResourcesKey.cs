namespace Basic
{
    /// <summary>
    /// Stat-like resources that have no detail view. This game's items (BaseKnapsackType) include
    /// none of them, so their ids are negative and never match a real item.
    /// </summary>
    public enum ResourcesKey
    {
        PlayerLevel = -1,
        Vip = -2,
        UseTime = -3,
        DragonXP = -4,
        BuildXp = -5
    }
}
