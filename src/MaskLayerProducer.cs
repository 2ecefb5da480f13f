/*
 * Base component for a dimming layer behind a UI panel. On its first enable it asks UIManager for
 * a mask panel, sets the mask texture's alpha and can make a click on the mask end the UI. When
 * MultiTouch exists, it also captures the scene: the build object goes onto the TargetBuild layer,
 * CameraTextureRender copies one frame, a UIScreenShot object is created and the camera is
 * switched off. OnDestroy kills tweens on the mask, destroys it once and undoes the capture.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class MaskLayerProducer : MonoBehaviour {

	/// <summary>
	/// 组件基础面板，UIEngine组件面板,将移除
	/// </summary>
	public UIPanel associatedPanel;

	/// <summary>
	/// 转场动画面板，销毁将回收
	/// </summary>
	public UIPanel mMaskPanel;
	
	public bool EndWhenClick = true;
	
	//是否透明的
	public bool Transparent = false;
	
	public float duration = 0f;

	public bool isBlur = false;
	
	protected GameObject buildObj = null;
	
	protected GameObject uiScreenshot = null;
	
	/// <summary>
	/// Guards against setting up twice; OnDestroy skips all cleanup while it is false.
	/// </summary>
	protected bool isInit = false;
	
	/// <summary>
	/// Set by DestroyMask so that OnDestroy does not destroy the mask a second time.
	/// </summary>
	bool isDestroy = false;

	//结束后关闭界面是否播放关闭动画，默认播放动画
	public bool animWhenEnd = true;

	public bool isScreenShot = true;

	protected virtual void OnEnable()
	{
		if(isInit) { return; }
		isInit = true;

		if(associatedPanel == null)
		{
			associatedPanel = gameObject.GetComponent<UIPanel>();
		}

		mMaskPanel = UIManager.GetInstance().CreateMaskLayer(associatedPanel, "MaskPanel", isBlur);
		UITexture leftImg = mMaskPanel.gameObject.GetComponentInChildren<UITexture>();
		// Transparent gives an alpha of 1/255, and otherwise 0.7.
		leftImg.alpha = Transparent ? 1f/255f : 0.7f;

		if(EndWhenClick)
		{
			UIButton btn = leftImg.gameObject.AddComponent<UIButton>();
			btn.hover = btn.defaultColor;
			btn.pressed = btn.defaultColor;
			btn.soundType = BtnSoundType.Cancel_Click;
			EventDelegate.Add(btn.onClick, EndWhenClickDel);
		}
		
		// Without MultiTouch there is no build object and no screenshot.
		if(MultiTouch.Instance == null) { return; }
		
		buildObj = MultiTouch.Instance.Reg;
		if(IsScreenShot())
		{   
			 StartCoroutine(StartScreenShot());
		}
	}

	protected bool IsScreenShot()
	{
		// Only reflects isScreenShot.
		return true && isScreenShot;
	}
	
	private void EndWhenClickDel()
	{
		// animWhenEnd decides whether the UI closes with its close animation.
		if(animWhenEnd)
		{
			associatedPanel.GetComponent<UIComponent>().End();
		}
		else
		{
			associatedPanel.GetComponent<UIComponent>().EndWitoutAnim();
		}
	}
	
	protected virtual void OnDestroy()
	{
		if(isInit == false) return;
		
		HOTween.Kill(mMaskPanel);
		
		if(!isDestroy)
			DestroyMask();

		DestroyScreenShot();
	}
	
	/// <summary>
	/// Each yield of 1 waits one frame. CameraTextureRender copies a frame and disables itself
	/// during the first wait.
	/// </summary>
	protected IEnumerator StartScreenShot()
	{
		if(buildObj != null)
		{
			NGUITools.SetLayer(buildObj, LayerMask.NameToLayer("TargetBuild"));
		}
		
		//开启屏幕截屏机
		if (MultiTouch.Instance == null) { yield break; }
		CameraTextureRender ctr = MultiTouch.Instance.gameObject.GetComponent<CameraTextureRender>();
		ctr.enabled = true;
		
		yield return 1;
		//创建模糊信息
		if (uiScreenshot == null)
			uiScreenshot = GameObject.Instantiate((GameObject)Resources.Load("UI/UIScreenShot")) as GameObject;
		
		yield return 1;

		//关闭摄像机
		Camera cam = MultiTouch.Instance.gameObject.GetComponent<Camera>();
		// The camera stays off until DestroyScreenShot turns MultiTouch's targetCamera back on.
		cam.enabled = false;
	}
	
	protected void DestroyScreenShot()
	{
		// Puts the build object back on the Default layer, removes the screenshot object and turns
		// the camera back on.
		if(IsScreenShot())
		{
			//删除OD
			if(buildObj != null)
			{
				NGUITools.SetLayer(buildObj, LayerMask.NameToLayer("Default"));
			}
			if (uiScreenshot != null)
				GameObject.DestroyImmediate(uiScreenshot);
			
			//打开镜头
			if(MultiTouch.Instance != null)
			{
				MultiTouch.Instance.targetCamera.enabled = true;
			}
		}
	}
	
	public void DestroyMask()
	{
		isDestroy = true;
		
		if (UIManager.GetInstance() != null)
		{
			UIManager.GetInstance().DestroyMaskLayer(mMaskPanel);
		}
	}

	public void SetActive(bool active)
	{
		mMaskPanel.gameObject.SetActive(active);
	}
}
