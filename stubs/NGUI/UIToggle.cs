// Stands in for NGUI's UIToggle and UIToggledObjects: an on/off state, one on per group, with onChange.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only the state, the groups and onChange are kept here. NGUI's UIToggle also shows the state by
/// fading its activeSprite and playing its activeAnimation.
/// </summary>
public class UIToggle : MonoBehaviour
{
    static List<UIToggle> list = new List<UIToggle>();

    public int group;
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool mIsActive;
    bool mStarted;

    public bool value { get { return mStarted ? mIsActive : startsActive; } set { Set(value); } }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    // The starting state counts as a change, so what listens shows it.
    void Start()
    {
        if (mStarted) return;
        mStarted = true;
        mIsActive = !startsActive;
        Set(startsActive);
    }

    void OnClick()
    {
        if (enabled && (!value || group == 0 || optionCanBeNone)) value = !value;
    }

    public void Set(bool state)
    {
        if (!mStarted) { startsActive = state; return; }
        if (mIsActive == state) return;
        if (state && group != 0)
            foreach (UIToggle t in list.ToArray())
                if (t != this && t.group == group) t.Set(false);
        mIsActive = state;
        EventDelegate.Execute(onChange);
    }
}

public class UIToggledObjects : MonoBehaviour
{
    public List<GameObject> activate = new List<GameObject>();
    public List<GameObject> deactivate = new List<GameObject>();
    UIToggle mToggle;

    void Awake()
    {
        mToggle = GetComponent<UIToggle>();
        if (mToggle != null) EventDelegate.Add(mToggle.onChange, Toggle);
    }

    void Toggle()
    {
        foreach (GameObject go in activate) if (go != null) go.SetActive(mToggle.value);
        foreach (GameObject go in deactivate) if (go != null) go.SetActive(!mToggle.value);
    }
}
