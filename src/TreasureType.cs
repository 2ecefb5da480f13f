/// <summary>
/// Starts at 1, so default(TreasureType) is 0, which names no member.
/// </summary>
public enum TreasureType
{
    Res = 1,
    Building = 2,
    Box = 3,
}
