/// <summary>
/// Air ship state.
/// </summary>
public enum AirShipState
{
    /// <summary>
    /// Idle is 0, so a state that is never set reads as Idle.
    /// </summary>
    Idle = 0, Fly = 1, Finish = 2, Collect = 3
}
