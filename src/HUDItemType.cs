/// <summary>
/// 特效
/// </summary>
public enum HUDItemType
{
	/// <summary>
	/// EditorTool holds 0, so any HUDItemType field never assigned reads as EditorTool.
	/// </summary>
	EditorTool = 0,
	Res = 1,
	Flash = 2,
	TradePort = 3,
	CostTip = 4,	//成本提示
	EnvTip = 5,
	RoleTip = 6,
	ExchangeTip = 7,
	TreeTip = 8,
	BallTip = 9,
	ConstrCentreTip = 10,
	TaskTip = 11,
	RecoverTip = 12,
    FestivalTip = 13
}
