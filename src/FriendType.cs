/// <summary>
/// 界面显示类型.
/// </summary>
public enum  FriendType{
	
	/// <summary>
	/// None is the 0 default, and the other kinds run 1 to 5.
	/// </summary>
	None = 0,
	
	Friend =1,
	
	Attent =2,
	
	Fans =3,
	
	Recommend =4	,
	
	Facebook = 5
}
