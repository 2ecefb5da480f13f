/// <summary>
/// Build direction.
/// </summary>
public enum BuildDirection
{
    /// <summary>
    /// None is the 0 default, and the four directions take 1 to 4.
    /// </summary>
    None = 0, Left = 1, Right = 2, Forward = 3, Back = 4
}
