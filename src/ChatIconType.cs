using UnityEngine;

/// <summary>
/// 聊天图片类型
/// </summary>
public enum ChatIconType
{
	/// <summary>
	/// 表情
	/// </summary>
	Emoji = 0,
	/// <summary>
	/// 贴图
	/// </summary>
	Resource = 1
}
