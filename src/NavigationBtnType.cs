using UnityEngine;

/// <summary>
/// Navigation button type. 返回按钮，当前页面的类型
/// </summary>
public enum NavigationBtnType
{
	/// <summary>
	/// Implicit values 0 to 2, so NoNotif is the default.
	/// </summary>
	NoNotif, 
	Disappear, 
	IconNotif
}
