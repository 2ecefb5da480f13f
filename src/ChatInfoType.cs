using UnityEngine;

/// <summary>
/// Chat info type.
/// 与服务器一致
/// </summary>
public enum ChatInfoType
{
	/// <summary>
	/// chat type none.
	/// </summary>
	none = -1,
	
	/// <summary>
	/// 系统发送的消息.
	/// </summary>
	system = 0,
	
	/// <summary>
	/// 普通玩家发送的消息.
	/// </summary>
	normal = 1,
	
	/// <summary>
	/// 提示类型的消息.
	/// </summary>
	tips = 2,
}
