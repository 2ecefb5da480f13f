namespace Base
{
    /// <summary>
    /// The "status" of the player's recoverInfo; Wait means a buyback offer is waiting. 0 means none.
    /// </summary>
    public enum CollectionState
    {
        Wait = 1
    }
}
