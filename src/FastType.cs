/// <summary>
/// Two options: Diamond is 0, the default value; Fertilizer is 1.
/// </summary>
public enum FastType
{
    Diamond = 0,
    Fertilizer = 1 // 肥料
}
