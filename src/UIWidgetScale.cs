/*
 * Scales the object uniformly to follow its widget's width or height relative to the size taken in
 * Awake; a width grown from 100 to 150 gives scale 1.5.
 */
using UnityEngine;

[RequireComponent( typeof(UIWidget) )]
public class UIWidgetScale : MonoBehaviour {
    public enum Scale {
        X,
        Y
    };

    public UIWidgetScale.Scale scaleType;
    
    private UIWidget widget;
    private int size;

    void Awake()
    {
        widget = GetComponent<UIWidget>();
        size = scaleType == Scale.X ? widget.width : widget.height;
        widget.onChange = OnChange;
    }

    private void OnChange()
    {
        int width = (scaleType == Scale.X) ? widget.width : widget.height;
        float scaleX = (float)width / (float)size;
        transform.localScale = new Vector3( scaleX, scaleX, 1.0f);
    }
}
