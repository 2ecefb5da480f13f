/// <summary>
/// These are int constants, not an enum, so an int field can hold ids beyond them. None (0) is the
/// invalid default. Const values are copied into callers at compile time.
/// </summary>
public static class BaseKnapsackType
{
	/// <summary>
	/// 默认，无效
	/// </summary>
	public const int None = 0;

	/// <summary>
	/// 金币
	/// </summary>
	public const int Coin = 101;
	
	/// <summary>
	/// 钻石
	/// </summary>
	public const int Diamond  = 102;

    /// <summary>
    /// 三叶草
    /// </summary>
    public const int SanYeCao = 1025;

    /// <summary>
    /// 四叶草
    /// </summary>
    public const int SiYeCao = 1026;

	/// <summary>
	/// 经验
	/// </summary>
	public const int Exp = 100003;
	
	/// <summary>
	/// 奖章
	/// </summary>
	public const int Medal = 100005;
	
	/// <summary>
	/// 赠花
	/// </summary>
	public const int Flower = 100006;
	
	/// <summary>
	/// 探险次数
	/// </summary>
	public const int ExploreTimes = 100007;
	
	/// <summary>
	/// 日常积分
	/// </summary>
	public const int DailyPoint = 100008;
	
	/// <summary>
	/// 成就点
	/// </summary>
	public const int AchPoint = 100009;
	
	/// <summary>
	/// 海螺币
	/// </summary>
	public const int Conch = 100010;

    /// <summary>
    /// 收花
    /// </summary>
    public const int ReceiveFlower = 100011;

    /// <summary>
    /// 化肥
    /// </summary>
    public const int Fertilizer = 100012;
}
