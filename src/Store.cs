/// <summary>
/// Values run 0 to 3; third is the zero default.
/// </summary>
public enum Store
{
    third = 0,
    ios = 1,
    play = 2,
    r2 = 3
}
