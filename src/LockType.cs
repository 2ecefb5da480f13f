/// <summary>
/// Lock states valued 1 to 3; default 0 names no member.
/// </summary>
public enum LockType
{
    Unlock = 1, LevelLock = 2, BuyLock = 3
}
