/// <summary>
/// Starts at 1, so a zero value matches no destination.
/// </summary>
public enum OrderDstType
{
    Normal = 1,     // 头上
    Env = 2,        // 发送环境
    Warehouse = 3,  // 仓库
    Exchange = 4,   // 交易所
}
