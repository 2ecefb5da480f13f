/// <summary>
/// 数据来源. 用于根据请求需求来源.
/// </summary>
public enum DataSource : byte
{
	/// <summary>
	/// 本地数据
	/// </summary>
	Local = 0,
	
	/// <summary>
	/// 从网路加载数据
	/// </summary>
	Remote = 1,
	
	/// <summary>
	/// 从Raw中加载
	/// </summary>
	Raw = 2
}
