/*
 * A mask layer that shows one sub-panel of its mask, chosen by dir, and can move the camera close
 * to the registered build object. It uses OceanCameraMove when that exists and the MultiTouch
 * camera otherwise. Only the MultiTouch path takes a screenshot, and it does so after the camera
 * reports that the move has finished. OnDestroy runs the base cleanup and then reverses the
 * close-up in half the time.
 */
using UnityEngine;
using System.Collections;

public class CloseUpMaskLayerProducer : MaskLayerProducer {

	/// <summary>
	/// The name of the chosen value plus "_MaskSizePanel" is the name of the mask child that
	/// OnEnable activates.
	/// </summary>
	public enum Dir
	{
		L,
		TL,
		C,
		R,
		L_ROLE,
	};
	
	public Dir dir;
	
	[HideInInspector]
	public Transform TargetCenter;
	
	public bool CloseUp = true;
	
	//目标物体的偏移量
	public Vector3 buildOffset = new Vector3(0, 1, 0);
	
	//摄像机在相机的基础上额外坐标
	[Range(0, 40)]
	public int cameraRotate;
	
	/// <summary>
	/// Added to MultiTouch.Instance.ViewSizeMax to give the view size for the close-up.
	/// </summary>
	public float focusViewSizeAdd = 0;
	
	public bool cameraBack = false;
	
	//相机动画移动完的标志
	bool isCameraMoveFinish = false;

	/// <summary>
	/// Replaces the base setup without calling it, so there is no MaskPanel texture or click sound
	/// here. The isInit guard stops a second enable from creating another mask. duration is always
	/// set to 1.5 seconds, whatever the inspector says.
	/// </summary>
	protected override void OnEnable()
	{
		if(isInit) { return; }
		duration = 1.5f;
		
		isInit = true;
		if(associatedPanel == null)
		{
			associatedPanel = gameObject.GetComponent<UIPanel>();
		}
		mMaskPanel = UIManager.GetInstance().CreateMaskLayer(associatedPanel, "CloseUpMaskPanel", isBlur);
		
		//找到对应的显示方位
		Transform target = mMaskPanel.transform.Find(dir.ToString() + "_MaskSizePanel");
		// The mask prefab must contain a child for each dir used, and that child must hold a
		// ModelCenter descendant and a UISprite.
		target.gameObject.SetActive(true);
		GameObject modelCneter  = UIHelper.FindChildDeep(target.gameObject, "ModelCenter");
		TargetCenter = modelCneter.transform;
		
		UISprite leftImg = target.GetComponentInChildren<UISprite>();
		leftImg.alpha = Transparent ? 0f : 0.7f;
		
		//结束时添加点击事件
		if(EndWhenClick)
		{
			// The button is placed on the first BoxCollider under the mask. Hover and pressed use
			// the default colour, so clicking leaves the tint unchanged.
			GameObject boxObj = mMaskPanel.GetComponentInChildren<BoxCollider>().gameObject;
			UIButton btn = boxObj.AddComponent<UIButton>();
			btn.hover = btn.defaultColor;
			btn.pressed = btn.defaultColor;
			EventDelegate.Add(btn.onClick, EndWhenClickDel);
		}
		
		if(CloseUp)
		{
			buildObj = MultiTouch.Instance.Reg;
			CloseUpAni();
		}
	}
	
	/// <summary>
	/// The close-up aims buildObj's position plus buildOffset at the screen point of TargetCenter,
	/// over duration seconds and with cameraRotate.
	/// </summary>
	public void CloseUpAni()
	{
		if(OceanCameraMove.Instance != null)
		{
			OceanCameraMove.Instance.CloseUp(buildObj.transform.position + buildOffset,
					TargetCenter.position, duration , cameraRotate);
			
		}
		else
		{
			float viewSize = focusViewSizeAdd + MultiTouch.Instance.ViewSizeMax;
	
			//PC统一只能设置截屏图
			if(IsScreenShot())
			{   
				// Started before the move so that the finish callback is registered in time.
				StartCoroutine(DelayScreenShot());
			}
			
			MultiTouch.Instance.cameraMove.CloseUp(buildObj.transform.position + buildOffset,
			                                   TargetCenter.position, duration , cameraRotate, viewSize);
		}
	}

	void CameraMoveFinish()
	{
		isCameraMoveFinish = true;
	}
	
	/// <summary>
	/// Subscribes to the finish callback and waits at least duration seconds, then waits frame by
	/// frame until the flag is set. It then unsubscribes and takes the base screenshot.
	/// </summary>
	IEnumerator DelayScreenShot()
	{
		MultiTouch.Instance.cameraMove.moveFinishDel += CameraMoveFinish;
		isCameraMoveFinish = false;
		yield return new WaitForSeconds(duration);
		
		//等待动画播完
		while(!isCameraMoveFinish) { yield return 1; }
		
		MultiTouch.Instance.cameraMove.moveFinishDel -= CameraMoveFinish;
		StartCoroutine(StartScreenShot());
	}

	/// <summary>
	/// Removes a finished screenshot first, so a new one can be taken after the move. This overload
	/// always uses rotation 0.
	/// </summary>
	public void MoveTo(GameObject build, float duration, float viewSize)
	{
		if(isCameraMoveFinish)
		{
			//删除OD
			DestroyScreenShot();
			isCameraMoveFinish = false;
			
		}
		
		buildObj = build;
		float size = viewSize + MultiTouch.Instance.ViewSizeMax;

		//PC统一只能设置截屏图
		if(IsScreenShot())
		{   
			StartCoroutine(DelayScreenShot());
		}
		
		MultiTouch.Instance.cameraMove.CloseUp(build.transform.position + buildOffset,
		                                       TargetCenter.position, duration , 0 , size);
	}
	
	/// <summary>
	/// Moves the camera so that modelPosition appears at uiPosition instead of doing a close-up.
	/// </summary>
	public void MoveTo(GameObject build, Vector3 modelPosition, Vector3 uiPosition , float duration)
	{
		if(isCameraMoveFinish)
		{
			//删除OD
			DestroyScreenShot();
			isCameraMoveFinish = false;
		}
		
		buildObj = build;

		//PC统一只能设置截屏图
		if(IsScreenShot())
		{   
			StartCoroutine(DelayScreenShot());
		}
		
		MultiTouch.Instance.cameraMove.MoveTo(modelPosition, uiPosition , duration);
	}
	
	/// <summary>
	/// Nothing to undo if OnEnable never ran. With duration 1.5, the reverse move takes 0.75
	/// seconds.
	/// </summary>
	protected override void OnDestroy()
	{
		if(isInit == false) return;
		
		base.OnDestroy();
		
		if(CloseUp)
		{
			if(OceanCameraMove.Instance != null)
			{
				OceanCameraMove.Instance.CloseUpEnd(duration/2, cameraRotate);
			}
			else
			{
				//删除遮罩
				DestroyScreenShot();
				MultiTouch.Instance.cameraMove.CloseUpEnd(duration/2 , cameraRotate , cameraBack);
			}
		}
	}
	
	private void EndWhenClickDel()
	{
		associatedPanel.GetComponent<UIComponent>().End();
	}
}
