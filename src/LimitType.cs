/// <summary>
/// Limit kinds; None is 0, the default; Forever is 1, EveryDay 2.
/// </summary>
public enum LimitType
{
    None = 0,
    Forever = 1,
    EveryDay = 2
}
