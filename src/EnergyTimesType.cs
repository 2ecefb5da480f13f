/// <summary>
/// Energy times type.
/// 恢复体力时间：在建筑上的操作，类型为枚举类型， 1为探险
/// </summary>
public enum EnergyTimesType
{
    /// <summary>
    /// Explore is 1, so the 0 default names no type.
    /// </summary>
    Explore = 1
}
