/*
 * Keeps a single global stack of open UI screens and assigns each one a panel depth, a sorting
 * order and a z position. PushUIComponent raises curDepth by depthAdded and places the new screen
 * in front of the current top. PopUIComponent removes a screen and moves curDepth back to the new
 * top. Mask layers sit one depth below their panel, and only the topmost mask stays visible. Top
 * layers take depths from TOP_DEPTH. Both stack operations notify the setMainPanelAchieve and
 * setMainRightPanelAchieve callbacks when main-panel visibility changes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIManager : MonoBehaviour 
{
    public ScreenAdjust screenAdjust_;
	public static UIManager GetInstance()
    {
        return instance_;
    }

    public static bool HasInstance()
    {
        return instance_ != null;
    }

	public Camera camera2D;
	public Transform anchor;

	public int curDepth;
	public int startDepth = -5;

    public GameObject preFpsObj;

    /// <summary>
    /// Raised by one before each top layer is created, so the first top layer gets depth 799.
    /// </summary>
    public int TOP_DEPTH = 798;

    /// <summary>
    /// Each pushed screen sits incZInterval from the current top. With -100, the z values run 0,
    /// -100, -200 and so on.
    /// </summary>
    public float incZInterval = -100f;
    public int depthAdded = 10;

    public float enableWaitTime_ = 0.5f;

    public virtual void Awake()
    {
        curDepth = startDepth;
        // A second instance only logs an error and then replaces instance_.
        if (instance_)
        {
            Debug.LogError("Constructor twice!!!");
        }
        instance_ = this;
        if (PlatformMetaData.Instance.isDebugMode && (preFpsObj != null))
        {
            NGUITools.AddChild(camera2D.gameObject, preFpsObj);
        }
    }

    public GameObject GetUIAnchor()
    {
        // Falls back to the camera's own transform when no anchor is assigned.
        if (null == anchor)
        {
            anchor = camera2D.transform;
        }

        return anchor.gameObject;
    }

    public virtual void EnableFirstTouch(bool isEnable)
    {
    }

    public virtual UIComponent GetLastUIComponent()
    {
        return null;
    }

    public virtual int GetUICount()
    {
        return uiStack_.Count;
    }

    public void DelayUIOpera(SystemDelegate.VoidDelegate createFunc)
    {
        StartCoroutine(_DelayCreate(createFunc));
    }

    private IEnumerator _DelayCreate(SystemDelegate.VoidDelegate createFunc)
    {
        // Waits about two frames, measured by the current frame time.
        yield return new WaitForSeconds(Time.deltaTime * 2);
        createFunc();
    }

	public UIComponent GetPreviousUIComponent(UIComponent curUIComponent)
	{
        // Reads only curDepth, not the argument. For example, curDepth 15 with depthAdded 10 looks
        // up key -5.
        int index = (curDepth - depthAdded);
        if (uiStack_.ContainsKey(-index))
        {
            return uiStack_[-index];
        }
		return null;
	}

    public void CloseAllUI(int reserveUICount = 1)
    {
        while (uiStack_.Count > reserveUICount)
        {
            UIComponent topUI = PeakUIComponent();
            // Stops early at a null or guide screen, so guide screens are never closed here.
            if (topUI == null || topUI.isGuide) break;
            topUI.End();
        }
    }

	public UIComponent PeakUIComponent()
    {
		if (uiStack_.Count > 0)
        {
            // Keys are negated depths, so the smallest key, at index 0, belongs to the screen with
            // the highest depth.
            return uiStack_.Values[0];
        }

        return null;
    }

	public void PushUIComponent(UIComponent uiComponnent)
    {
        uiComponnent.transform.parent = anchor;
        uiComponnent.transform.localScale = new Vector3(1f, 1f, 1f);
		// With startDepth -5 and depthAdded 10, the first push gets depth 5 and the second gets
		// 15.
		curDepth += depthAdded;
        uiComponnent.SetDepth(curDepth);
		// Runs before the new screen is added, so it reads the screen that was on top until now.
		DisableTopTouch(uiComponnent);


        uiComponnent.GetPanel().sortingOrder = curDepth;
        UIHelper.SetPanelSortingOrder(uiComponnent.GetPanel(), curDepth);
        // The z position comes from the old top, because the new screen is not in the stack yet.
        uiComponnent.transform.localPosition = new Vector3(0, 0, currentZ_ + incZInterval);

        UIComponent preUI = PeakUIComponent();
        bool isHide = preUI != null && preUI.HideMainPanel;
        // A screen pushed at an existing depth replaces the entry already stored there.
        if (uiStack_.ContainsKey(-curDepth))
        {
            uiStack_[-curDepth] = uiComponnent;
        }
        else
        {
            uiStack_.Add(-curDepth, uiComponnent);
        }

        // Notifies only when the new screen hides the main panel and the previous top did not.
        if (uiComponnent.HideMainPanel && uiComponnent.HideMainPanel != isHide && setMainPanelAchieve != null)
        {
            setMainPanelAchieve(false);
        }

        if (setMainRightPanelAchieve != null)
        {
            setMainRightPanelAchieve(uiComponnent.showMainRightPanel);
        }
    }

    void DisableTopTouch(UIComponent newUI)
    {
        UIComponent topUI = PeakUIComponent();
        if (topUI != null)
        {
            newUI.DisableTouch(topUI);
        }
    }

	public virtual void PopUIComponent(UIComponent removeUI)
    {
        if (!uiStack_.ContainsValue(removeUI))
        {
            return;
        }
       
        UIComponent curUI = PeakUIComponent();
        // Removes by the panel's current depth, which must still match the key used when the
        // screen was added.
        uiStack_.Remove(-removeUI.GetPanel().depth);
        if (curUI == removeUI)
        {
			curUI = PeakUIComponent();
            if (curUI != null)
            {
                removeUI.EnableTouch(curUI);
                curUI.OnResume();
                // The next push lands depthAdded above the new top.
                curDepth = curUI.GetPanel().depth;
            }
            else
            {
                curDepth = startDepth;
            }
        }

        if (uiStack_.Count > 0)
        {
            bool isHideMainPanel = false;
            // The main panel stays hidden while any remaining screen asks for it to be hidden.
            foreach(var panel in uiStack_.Values)
            {
                if (panel.HideMainPanel)
                {
                    isHideMainPanel = true;
                    break;
                }
            }
           
            // Calls back only when the remaining screens' hide state differs from the removed
            // screen's flag.
            if (setMainPanelAchieve != null && isHideMainPanel != removeUI.HideMainPanel)
            {
                setMainPanelAchieve(!isHideMainPanel);
            }
        }

        if (setMainRightPanelAchieve != null)
        {
            // curUI is the new top when the top screen was removed, or the unchanged top when a
            // lower screen was removed.
            setMainRightPanelAchieve(curUI == null || curUI.showMainRightPanel);
        }
    }

    public SystemDelegate.BoolDelegate setMainPanelAchieve;
    public SystemDelegate.BoolDelegate setMainRightPanelAchieve;

	public virtual Transform GetUICamera()
	{
		return camera2D.transform;
	}

	public virtual bool CreateTopTopLayer(Transform topLayer)
	{
		TOP_DEPTH++;
		// Adds 500 so these layers sort above the plain top layers.
		return CreateLayerByDepth(topLayer, TOP_DEPTH+500);
	}

	public virtual bool CreateTopLayer(Transform topLayer)
	{
		TOP_DEPTH++;
		return CreateLayerByDepth(topLayer, TOP_DEPTH);
	}

	public bool CreateLayerByDepth(Transform topLayer, int depth)
	{
		if (null == camera2D)
		{
			return false;
		}
        
		topLayer.parent = camera2D.transform;
		UIComponent heli = topLayer.GetComponent<UIComponent>();
        UIPanel panel = topLayer.GetComponent<UIPanel>();
        // Re-keys a UIComponent that is already stacked: it is removed under its old depth and
        // added back under the new one. The UIPanel must exist.
        if(heli!=null && uiStack_.ContainsKey(-panel.depth))
        {
            uiStack_.Remove(-panel.depth);
        }
		topLayer.localScale = new Vector3(1f, 1f, 1f);
        NGUITools.AdjustDepth(topLayer.gameObject, depth);
        panel.depth = depth;
        panel.sortingOrder = depth;
        if (heli != null)
        {
            uiStack_.Add(-depth, heli);
        }
		Vector3 p = topLayer.localPosition;
        p.z = currentZ_;
		// Places the layer at the current top's z.
		topLayer.localPosition = new Vector3(0f, 0f, currentZ_);
        return true;
	}

    public float currentZ_
    {
        get
        {
            // A destroyed or missing top screen yields z 0.
            if(uiStack_.Count != 0 && uiStack_.Values[0] == null)
            {
                return 0;
            }
            return uiStack_.Count == 0 ? 0 : uiStack_.Values[0].transform.localPosition.z;
        }
    }
    public int InitSortingOrder = 10;

    public int currentSortingOrder
    {
        get
        {
            // Adds the increment to the second screen's sorting order. With fewer than two screens
            // the default is 10 + 10 = 20.
            return incCurSortingOrderVal + (uiStack_.Count < 2 ? InitSortingOrder : uiStack_.Values[1].GetComponent<UIPanel>().sortingOrder);
        }
    }

    public int incCurSortingOrderVal = 10;

    public virtual UIPanel CreateMaskLayer(UIPanel associatedPanel, string maskName = "MaskPanel", bool isBlur = false)
    {
        // The mask sits one depth below its panel; for example, panel depth 15 gives mask depth
        // 14.
        int index = associatedPanel.depth - 1;
        if (maskSortMap_.ContainsKey(-index))
        {
            Debug.LogError("the same depth of mask layer");
            return null;
        }
        GameObject go = AssetBundleLoad.Instance.CreateGameObject(maskName);
        go.transform.parent = anchor;
        go.transform.localScale = Vector3.one;
        if (maskSortMap_.Count > 0)
        {
            // Hides the mask that was topmost until now, so only the newest mask shows.
            maskSortMap_.Values[0].alpha = 0;
        }
        UIPanel panel = go.GetComponent<UIPanel>();
        panel.depth = index;
        panel.sortingOrder = associatedPanel.sortingOrder - 1;
        maskSortMap_.Add(-index, panel);
        BJDebug.Log("depth is " + index);
        UIComponent topUI = PeakUIComponent();
        Vector3 position = go.transform.localPosition;
        position.z += 6;
        // Matches the top screen's z, so a screen must be on the stack.
        go.transform.localPosition = new Vector3(0, 0, topUI.transform.localPosition.z);
        if (isBlur)
        {
            SetBlurCamera(true);
            blurPanelList.Add(panel.depth);
        }
        return panel;
    }

    private IEnumerator DelayCloseUI(UIPanel panel)
    {
        yield return 1;
        panel.alpha = 0;
    }

    public virtual void DestroyMaskLayer(UIPanel maskPanel)
    {
        if(null == maskPanel)
        {
            return;
        }
        if (blurPanelList.Contains(maskPanel.depth))
        {
            blurPanelList.Remove(maskPanel.depth);
            if (blurPanelList.Count == 0)
            {
                GetInstance().SetBlurCamera(false);
            }
        }
        maskSortMap_.Remove(-maskPanel.depth);
        if (maskSortMap_.Count > 0)
        {
            // The highest remaining mask becomes visible again.
            maskSortMap_.Values[0].alpha = 1;
        }
        Destroy(maskPanel.gameObject);
    }

    public virtual void DelayEnable2DCamera()
    {
        StartCoroutine(DelayEnable2dCameraImpl());
    }

    private IEnumerator DelayEnable2dCameraImpl()
    {
        camera2D.enabled = false;
        yield return new WaitForSeconds(enableWaitTime_);
        camera2D.enabled = true;
    }

    public void UnloadUnusedAssets()
    {
        StartCoroutine(UnloadUnusedAssetsCallback());
    }

    private IEnumerator UnloadUnusedAssetsCallback()
    {
        // Waits before unloading, then waits again before forcing a garbage collection.
        yield return 2;
        Resources.UnloadUnusedAssets();
        yield return 2;
        System.GC.Collect();
    }

    public void EnableScreens(bool isEnable)
    {
        for (int i = 0; i < uiStack_.Count; i++)
        {
            UIComponent go = uiStack_.Values[i];
			go.gameObject.SetActive(isEnable);
        }
    }

    public virtual float GetScale()
    {
        return screenAdjust_.GetScale();
    }

    public Blur top3DCamera;
    public void SetBlurCamera(bool isBlur)
    {
        // 模糊屏蔽
        isBlur = false;
        if (top3DCamera != null)
            top3DCamera.enabled = isBlur;
    }

    public bool showMaskTex_;
    private static UIManager instance_;
    /// <summary>
    /// Keyed by negated depth, so Values[0] is always the topmost screen.
    /// </summary>
    private SortedList<int, UIComponent> uiStack_ = new SortedList<int, UIComponent>();
    public SortedList<int, UIPanel> maskSortMap_ = new SortedList<int, UIPanel>();
    /// <summary>
    /// Depths of the blur masks that are open; the blur is turned off when this list empties.
    /// </summary>
    private List<int> blurPanelList = new List<int>();
}
