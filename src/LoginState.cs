using UnityEngine;

/// <summary>
/// Login state.
/// 登录状态
/// </summary>
public enum LoginState
{
    /// <summary>
    /// The none.
    /// 无
    /// </summary>
    None,
    /// <summary>
    /// The init.
    /// 初始化
    /// </summary>
    Init,
    /// <summary>
    /// The version check.
    /// 版本检查
    /// </summary>
    VersionCheck,
    /// <summary>
    /// The server maintain.
    /// 服务器维护
    /// </summary>
    ServerMaintain,
    /// <summary>
    /// The load server.
    /// 加载服务器
    /// </summary>
    LoadServer,
	/// <summary>
	/// The sync bundle.
	/// 同步资源包
	/// </summary>
	SyncBundle,
    /// <summary>
    /// The login select.
    /// 登录选择
    /// </summary>
    LoginSelect,
    /// <summary>
    /// The login.
    /// 登录
    /// </summary>
    Login,
    /// <summary>
    /// 但登录结束 不管是否成功 都会到这个状态
    /// </summary>
    LoginFinish,
    /// <summary>
    /// The idle.
    /// 空闲
    /// </summary>
    Idle,
    /// <summary>
    /// 切换账户
    /// </summary>
    SwitchAccount,
	
	/// <summary>
	/// 远程同步配置
	/// </summary>
	SyncConfig,
    ///玩家登录
    PlayerLogin
}
