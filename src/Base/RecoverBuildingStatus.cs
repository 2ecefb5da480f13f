namespace Base
{
    /// <summary>
    /// Where the buyback trader is. Hide is the 0 default, so a new building starts hidden and
    /// shows the trader when a buyback is waiting.
    /// </summary>
    public enum RecoverBuildingStatus
    {
        Hide = 0,
        Come,
        Idle,
        Cycle
    }
}
