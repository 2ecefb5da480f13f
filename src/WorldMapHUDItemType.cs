/// <summary>
/// The single member FakePlayerTip has value 0 and is thus the default.
/// </summary>
public enum WorldMapHUDItemType
{
    FakePlayerTip
}
