/// <summary>
/// 探险类型
/// </summary>
public enum ExploreType
{
	/// <summary>
	/// 经验
	/// </summary>
	Exp = 1,
	
	/// <summary>
	/// 宝箱
	/// </summary>
	Box = 2,
	
	/// <summary>
	/// 帮助
	/// </summary>
	Help = 3,
	
	/// <summary>
	/// 海盗船
	/// </summary>
	Pirate = 4
}
