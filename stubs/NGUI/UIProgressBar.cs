// Stands in for NGUI's UIProgressBar and UISlider: a value from 0 to 1 shown by the foreground's fill, with onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            value = Mathf.Clamp01(value);
            if (value == mValue) return;
            mValue = value;
            UIBasicSprite fg = foregroundWidget as UIBasicSprite;
            if (fg != null) fg.fillAmount = value;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UISlider : UIProgressBar
{
}
