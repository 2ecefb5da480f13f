/// <summary>
/// AB优先级，禁止修改枚举值
/// </summary>    
public enum BJABPriority
{
    /// <summary>
    /// common is 0, so default(BJABPriority) is common.
    /// </summary>
    common = 0,
    player = 1,
    scene = 2,
    normal = 3
}
