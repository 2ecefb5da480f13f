/*
 * A loading screen built from the LoginProgress prefab. Awake registers it as the static instance
 * and keeps it across scene loads. Start attaches it under UI Root and begins rotating help texts
 * every 15 seconds. SetProgressValue fills the label, percentage and slider, and LoginFinish
 * clears the instance and destroys the object one frame later.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// User Loading Download Scripts
/// </summary>
public class LoadProgressController : MonoBehaviour{
	
	// 分辨率校正參考點
	private static Vector3 uiRootScale = Vector3.zero;
	
	private const string GUI_PATH = "LoginProgress";
	/// <summary>
	/// Set in Awake and cleared by _LoginFinish. GetInstance returns null before Create and after
	/// LoginFinish.
	/// </summary>
	private static LoadProgressController instance_ = null;
	public UILabel progressTxt; //进度文本
    public UILabel progressPercentage; //进度文本
    public UISlider progress; //进度条
	public UILabel helperText;
	public GameObject loadObj;

	private List<string> helperList;

	public static LoadProgressController GetInstance() {
		return instance_;
	}
	
	public static LoadProgressController Create() {
		GameObject go = AssetBundleLoad.Instance.CreateGameObject (GUI_PATH);
		return go.GetComponent<LoadProgressController> ();
	}
	
	public void Awake() {
		// A second instance only logs an error and then replaces the first as the static instance.
		if(instance_) {
			BJDebug.LogError("Constructor twice!!!");
		}
		
		instance_ = this;
		DontDestroyOnLoad(transform);
        loadObj.SetActive(true);
    }
	
	public void Start ()
	{
		UIHelper.ResetTransform (this.gameObject, GameObject.Find ("UI Root"), true);
		StartHelperHit();
    }

	/// <summary>
	/// 開始Helper閒置提示
	/// </summary>
	private void StartHelperHit(){
		if (helperList == null)
			helperList = LanguageManager.GetInstance ().GetTextListByHead ("help_hit_");
		StartCoroutine (_StartHelperHit());
	}
	
	private IEnumerator _StartHelperHit(){
		if (helperList.Count > 0) {
			// Random.Range with int bounds excludes the maximum, so the index stays within the
			// list.
			helperText.text = helperList [UnityEngine.Random.Range (0, helperList.Count)];
		} else {
			helperText.text = string.Empty;
		}
		yield return new WaitForSeconds(15);
		// Each pass starts a new coroutine after waiting, so the text changes every 15 seconds
		// until the object is destroyed.
		StartHelperHit();
	}

    /// <summary>
    /// 設定進度條
    /// </summary>
    public void SetProgressValue(string txt, float sliderValue)
    {
        loadObj.SetActive(true);
        progressTxt.text = txt;
        // For example, 0.456 shows 46%. A value of 1.2 is capped to 100% in the label, while the
        // slider still receives 1.2.
        progressPercentage.text = string.Format("{0}%", Mathf.Min(100, Mathf.RoundToInt(sliderValue * 100)));
        progress.value = sliderValue;
	}
	
	/// <summary>
	/// 登入成功
	/// </summary>
	public void LoginFinish(){
        StartCoroutine(_LoginFinish());
	}
	
	private IEnumerator _LoginFinish(){
		// The instance is cleared before the one-frame wait, so GetInstance already returns null
		// while the object still exists.
		instance_ = null;
		yield return 0;
		Destroy(this.gameObject);
	}
}
