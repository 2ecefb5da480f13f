/// <summary>
/// 资源类型
/// </summary>
public enum ResourceType
{
    /// <summary>
    /// No member has value 6; 7 and 8 are set by hand.
    /// </summary>
    Special     = 0,
    Farm        = 1, 		//农田
    Factory     = 2,		//工厂
    Ship        = 3,		//商船
    Build       = 4,		//建筑
    TradeRes    = 5,		//建筑
    Role		= 7,		//角色
    Active		= 8,		//活动
}
