using UnityEngine;

/// <summary>
/// Chat type.
/// 聊天类型
/// </summary>
public enum ChatType
{
	/// <summary>
	/// none.
	/// </summary>
	None = 0,
					
	/// <summary>
	/// 世界
	/// </summary>
	World = 1,
	
	/// <summary>
	/// 商船
	/// </summary>
	Business = 2,
	
	/// <summary>
	/// 一对一.
	/// </summary>
	OneOne = 3,
}
