// Stands in for NGUI's UIInput: typed text kept in value and shown on its label; Enter submits.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public int characterLimit;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (value == mValue) return;
            mValue = value;
            if (label != null) label.text = value;
            EventDelegate.Execute(onChange);
        }
    }

    // Keys typed while selected (UICamera.Type): backspace deletes, Enter submits.
    void OnInput(string text)
    {
        foreach (char c in text)
        {
            if (c == '\n' || c == '\r') EventDelegate.Execute(onSubmit);
            else if (c == '\b') { if (mValue.Length > 0) value = mValue.Substring(0, mValue.Length - 1); }
            else value = mValue + c;
        }
    }
}
