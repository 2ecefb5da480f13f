/*
 * Base for UI panels that register with UIManager's stack on Awake. Opening can close the panel
 * under it, and openAction plays after the OnStart hook. Touch is switched by enabling or
 * disabling a cached set of the panel's box colliders. End runs once: it disables touch, fires the
 * End event, pops the panel and removes any mask. It then destroys the object, after closeAction
 * if one is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(UIPanel))]
public class UIComponent : MonoBehaviour
{
	public bool showMainRightPanel;
    public UIAniAction openAction;
    public UIAniAction closeAction;
	public bool isTouch = true;
    public bool isCloseUnderPanel;
	public bool HideMainPanel = true;
	public bool isGuide;
	
	public static UIComponent Create(GameObject preObj)
	{
		GameObject obj = GameObject.Instantiate(preObj) as GameObject;
		obj.SetActive(true);
		UIComponent uic = obj.GetComponent<UIComponent>();
		return uic;
	}
	
	public static T Create<T>(GameObject preObj) where T : MonoBehaviour
	{
		GameObject obj = GameObject.Instantiate(preObj) as GameObject;
		obj.SetActive(true);
		T uic = obj.GetComponent<T>();
		return uic;
	}
	
	public void Awake()
	{
		eventCache_.SetGameObject(this.gameObject);
        // The count and peek happen before this panel is pushed, so the panel closed is the one
        // that was on top; DelayCloseUI ends it a frame later.
        if (isCloseUnderPanel && UIManager.GetInstance().GetUICount() > 1)
        {
            UIComponent panel = UIManager.GetInstance().PeakUIComponent();
            StartCoroutine(DelayCloseUI(panel));
        }
        UIManager.GetInstance().PushUIComponent(this);
	}
    private void Start()
    {
        OnStart();
        if (openAction != null)
        {
            openAction.PlayAnim();
        }
    }
	
    protected virtual void OnStart()
    { }

    IEnumerator DelayCloseUI(UIComponent panel)
    {
        yield return 1;
        if (panel != null)
        {
            panel.End();
            Debug.Log("end the panel");
        }
    }
	
	protected IEnumerable<BoxCollider> GetEnableBoxColliders()
	{
		foreach (BoxCollider col in this.GetComponentsInChildren<BoxCollider>())
		{
			if (col.enabled)
			{
				yield return col;
			}
		}
	}
	
	protected List<BoxCollider> boxColliders;
	
	/// <summary>
	/// Snapshot of the colliders enabled when first read; EnableTouch re-enables this same set, so
	/// colliders already off before DisableTouch stay off.
	/// </summary>
	private List<BoxCollider> BoxColliders
	{
		get
		{
			if (boxColliders == null)
			{
				boxColliders = new List<BoxCollider>(GetEnableBoxColliders());
				
			}
			return boxColliders;
		}
	}

    protected GUIEvent eventCache_ = new GUIEvent();
	
	public void ResetEventCache()
	{
		// Replacing the cache drops every listener added so far.
		eventCache_ = new GUIEvent();
		eventCache_.SetGameObject(this.gameObject);
	}

    public void CloseOpenAnim()
    {
        Destroy(this.openAction);
        this.openAction = null;
    }

	public virtual void DisableTouch(UIComponent component = null)
	{
		HandleEnable(component, false);
	}
	
	public virtual void EnableTouch(UIComponent component = null)
	{
		HandleEnable(component, true);
	}
	
	protected void HandleEnable(UIComponent component, bool isEnable)
	{
		if (component == null)
		{
			component = this;
		}
		
		if (!isEnable)
		{
			// Disabling drops the old snapshot so the list is retaken from the colliders enabled
			// right now.
			component.boxColliders = null;
		}
		
		// This component's isTouch gates only disabling, even when another component is passed;
		// enabling always runs.
		if (isTouch || isEnable)
		{
			foreach (var item in component.BoxColliders)
			{
				// Colliders tagged AlwayTouch are never switched.
				if (item != null && !item.tag.Equals("AlwayTouch"))
				{
					item.enabled = isEnable;
				}
			}
		}
	}

    public virtual void OnResume()
    {
        eventCache_.TrigerEvent("OnResume");
    }

    protected bool isClosed_ = false;
    public virtual void End()
    {		
		// Repeated calls return here, so events, popping and destruction happen once.
		if (isClosed_)
		{
			return;
		}
		
		DisableTouch();
		
        eventCache_.TrigerEvent("End");

        isClosed_ = true;

        UIManager.GetInstance().PopUIComponent(this);

		if (this.gameObject.GetComponent<MaskLayerProducer> () != null)
		{
			this.gameObject.GetComponent<MaskLayerProducer>().DestroyMask();
		}

        if (this.gameObject == null)
            return;

        if (closeAction != null)
        {
            // DestroyImpl runs only if the close animation calls its finish callback; the base
            // UIAniAction.PlayAnim does not.
            closeAction.PlayAnim(DestroyImpl);
        }
        else
        {
            DestroyImpl();
        }
    }

    public void EndWitoutAnim()
    {
        closeAction = null;
        End();
    }

    /// <summary>
    /// Skips End's touch, event, closed-flag and mask steps.
    /// </summary>
    public void CloseImmediately()
    {
        UIManager.GetInstance().PopUIComponent(this);
        DestroyImpl();
    }

    public UIPanel GetPanel()
    {
        return this.gameObject.GetComponent<UIPanel>();
    }

    public void SetDepth(int curDepth)
    {
        NGUITools.AdjustDepth(this.gameObject, curDepth);
        GetPanel().depth = curDepth;
    }

    protected virtual void DestroyImpl()
    {
		// Fired before listeners are removed so handlers still receive it.
		eventCache_.TrigerEvent("DestroyImpl");
		
        // Detaching and zeroing the scale hide the object at once, since Unity destroys it only at
        // the end of the frame.
        this.transform.parent = null;
        this.transform.localScale = new Vector3 (0f, 0f, 0f);
        eventCache_.RemoveAllListener();

        GameObject.Destroy(this.gameObject);
    }
    
    public void AddEventListener(string eventName, GUIEvent.FrameDelegate func, string ID)
    {
        eventCache_.AddEventListener(eventName, func, ID);
    }

    public void RemoveEventListener(string eventName, string ID)
    {
        eventCache_.RemoveEventListener(eventName, ID);
    }
}
