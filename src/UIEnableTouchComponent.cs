/*
 * A panel that ends itself when it loses selection, except while a guide is running; its touch
 * methods do nothing, so End leaves its colliders as they are.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIEnableTouchComponent : UIComponent
{
    protected override void OnStart()
    {
        UISelectedEvent.Add(this.gameObject, OnSelect);
    }

    private void OnSelect(bool isSelected)
    {
		if (GuideController.Instance.IsGuiding())
		{
			return;	
		}
        if (!isSelected)
        {
            End();
        }
    }
	public override void DisableTouch(UIComponent component=null){}
	public override void EnableTouch(UIComponent component=null){}
}
