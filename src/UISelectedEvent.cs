/*
 * Reports, on each NGUI selection, whether the newly selected object is this object or one of its
 * descendants. It subscribes in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class UISelectedEvent : MonoBehaviour {
    SystemDelegate.BoolDelegate OnSelected;
    public static UISelectedEvent Add(GameObject obj, SystemDelegate.BoolDelegate onSelected)
    {
        UISelectedEvent handler = obj.AddComponent<UISelectedEvent>();
        handler.Init( onSelected);
        return handler;
    }

	void Awake()
	{
		// AddComponent runs Awake before Init, so the callback is null until Init sets it, and
		// selections in between are ignored.
		UICamera.onSelect += OnUICameraSelect;
	}

	void OnDestroy()
	{
        UICamera.onSelect -= OnUICameraSelect;
	}

	public void Init(SystemDelegate.BoolDelegate onSelected)
	{
		OnSelected = onSelected;
	}
    
    void OnUICameraSelect(GameObject obj, bool isSelect)
    {
        if (obj == null || !isSelect)
            return;

        if (OnSelected != null)
        {
            // IsChildOf also returns true for this transform itself.
            OnSelected(obj.transform.IsChildOf(this.transform));
        }
    }
}
