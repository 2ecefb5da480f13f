/*
 * Opens common dialogs and tips through one lazily created instance. Each method forwards to a
 * static method of a module named by a string, through RefEnv.Instance.CallStatic. It passes a
 * Type array that picks the overload, together with the matching arguments.
 */
using UnityEngine;
using CLRSharp;
using System;
using static SystemDelegate;

public class BasicWidgetFactory {

	#region 单例函数
	static BasicWidgetFactory mInstance = null;

	/// <summary>
	/// Created on first use and never replaced.
	/// </summary>
	public static BasicWidgetFactory GetInstance()
	{
		if(null == mInstance)
		{
			mInstance = new BasicWidgetFactory();
		}
		
		return mInstance;
	}
	#endregion

	/// <summary>
	/// Module names passed to CallStatic; the called method name is given separately in each call.
	/// </summary>
	const string confirmDlgModuleName_ = "Base.ConfirmDlg";
	const string weakTipModuleName_ = "Base.WeakTipController";
	const string knapsackTipModuleName_ = "Base.KnapsackTipController";
	const string playerInfoModuleName_ = "Base.PlayerInfoController";
	const string lightTipModuleName_ = "Base.LightTipController";

	ICLRSharp_Environment env_;

	private BasicWidgetFactory() { }

	public GameObject CreateInfoDlg(string text)
	{
		// The result is cast with as, so anything other than a GameObject comes back as null.
		return RefEnv.Instance.CallStatic(confirmDlgModuleName_,"CreateInfo", new Type[] { typeof(string) } , new object[] { text }) as GameObject; 
	}

	public GameObject CreateInfoDlg(UIEventListener.VoidDelegate closeFun , string text)
	{
		return RefEnv.Instance.CallStatic(confirmDlgModuleName_, "CreateInfo", new Type[] { typeof(UIEventListener.VoidDelegate), typeof(string) }, new object[] { closeFun, text }) as GameObject; 
	}
	
	public GameObject CreateExitDlg(string text)
	{
		// Both the confirm and the close handler are ExitEvent, so any way of dismissing this
		// dialog logs out.
		return CreateConfirmDlg(ExitEvent, ExitEvent, text);
	}

	/// <summary>
	/// The clicked object is ignored.
	/// </summary>
	void ExitEvent(GameObject obj)
	{
		HTSceneManager.GetInstance().Logout();
	}

	public GameObject CreateConfirmDlg(UIEventListener.VoidDelegate confirmFun, UIEventListener.VoidDelegate closeFun, string text)
	{
		return RefEnv.Instance.CallStatic(confirmDlgModuleName_, "CreateConfirm" , new Type[] { typeof(UIEventListener.VoidDelegate) , typeof(UIEventListener.VoidDelegate) , typeof(string) } , new object[] { confirmFun , closeFun , text}) as GameObject; 
	}

	public GameObject CreateConfirmWithCanelBtn(UIEventListener.VoidDelegate confirmFun, UIEventListener.VoidDelegate closeFun, string text)
	{
		return RefEnv.Instance.CallStatic(confirmDlgModuleName_, "CreateConfirmWithCanelBtn" , new Type[] { typeof(UIEventListener.VoidDelegate) , typeof(UIEventListener.VoidDelegate) , typeof(string) } , new object[] { confirmFun , closeFun , text}) as GameObject; 
	}

	public GameObject CreateConfirmWithoutClose(UIEventListener.VoidDelegate confirmFun, string text)
	{
		return RefEnv.Instance.CallStatic(confirmDlgModuleName_, "CreateConfirmWithoutClose" , new Type[] { typeof(UIEventListener.VoidDelegate) , typeof(string) } , new object[] { confirmFun , text}) as GameObject; 
	}
	
	public void CreateWeakTip(string text)
	{ 
		// Tips return nothing. The overloads differ only in the Type and argument arrays, which
		// must stay in the same order.
		RefEnv.Instance.CallStatic(weakTipModuleName_, "Create" , new Type[] { typeof(string) } , new object[] { text});
	}
	public void CreateWeakTip(string text, Color colorVal)
	{
		RefEnv.Instance.CallStatic(weakTipModuleName_, "Create" , new Type[] { typeof(string) , typeof(Color) } , new object[] { text , colorVal});
	}
	public void CreateWeakTip(string text, GoDelegate callback)
	{ 
		RefEnv.Instance.CallStatic(weakTipModuleName_, "Create" , new Type[] { typeof(string) , typeof(GoDelegate) } , new object[] { text , callback});
	}
	public void CreateWeakTip(string text, GoDelegate callback ,Color colorVal)
	{ 
		RefEnv.Instance.CallStatic(weakTipModuleName_, "Create" , new Type[] { typeof(string) , typeof(GoDelegate) , typeof(Color) } , new object[] { text , callback , colorVal});
	}
	public void CreateWeakTip(string text, Transform anchor)
	{	
		// Passes an anchor Transform as the second argument.
		RefEnv.Instance.CallStatic(weakTipModuleName_, "Create" , new Type[] { typeof(string) , typeof(Transform) } , new object[] { text , anchor});
	}
	public void CreateLightTip(string tipContent)
	{
		// Uses a different module from the weak tips, with the same Create method name.
		RefEnv.Instance.CallStatic(lightTipModuleName_, "Create" , new Type[] { typeof(string) } , new object[] { tipContent});
	}
}
