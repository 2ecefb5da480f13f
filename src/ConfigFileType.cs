/// <summary>
/// 配置文件的类型.
/// config file type.
/// </summary>
public enum ConfigFileType
{
	/// <summary>
	/// json格式的文件
	/// </summary>
	json = 0,
	
	/// <summary>
	/// langJson格式的文件
	/// </summary>
	langJson = 1,
	
	/// <summary>
	/// assetBundle格式的文件
	/// </summary>
	assetBundle = 2,
}
