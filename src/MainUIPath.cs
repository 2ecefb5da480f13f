/// <summary>
/// Main UI path.
/// </summary>
public enum MainUIPath
{
    /// <summary>
    /// Implicit values 0 to 5 follow declared order, and BRGrid is the default.
    /// </summary>
    BRGrid, BLGrid, LGrid, TRGrid, TLGrid, RGrid
}
