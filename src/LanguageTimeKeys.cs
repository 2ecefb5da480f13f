using UnityEngine;

/// <summary>
/// 与多语言配置文件中对应的key
/// </summary>
public enum LanguageTimeKeys
{
	/// <summary>
	/// 天
	/// </summary>
	time_day = 0,
	
	/// <summary>
	/// 小时
	/// </summary>
	time_hour = 1,
	
	/// <summary>
	/// 分
	/// </summary>
	time_minute = 2,
	
	/// <summary>
	/// 秒
	/// </summary>
	time_second = 3
}
