// Stands in for NGUI's UITweener and its TweenPosition, TweenScale, TweenAlpha, TweenColor and TweenRotation: a value run from `from` to `to` over the engine's frames.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    /// <summary>
    /// NGUI's UITweener.Method also has BounceIn and BounceOut, which this stub does not have.
    /// </summary>
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float mFactor;
    float mDirection = 1f;
    float mStartTime = -1f;

    void Update()
    {
        if (mStartTime < 0f) mStartTime = Time.time + delay;
        if (Time.time < mStartTime) return;
        // Time.deltaTime always drives the tween here, so the game's time scale speeds it up or
        // slows it down. NGUI's tweener ignores the time scale by default.
        mFactor += mDirection * (duration > 0f ? Time.deltaTime / duration : 1f);
        if (style == Style.Loop && mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mDirection = -mDirection;
        }
        if (style == Style.Once && (mFactor >= 1f || mFactor <= 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else Sample(mFactor);
    }

    void Sample(float f)
    {
        // These are polynomial eases, and no animationCurve is applied after them. NGUI eases with
        // sine curves and then runs the factor through the tweener's animationCurve.
        if (method == Method.EaseIn) f = f * f;
        else if (method == Method.EaseOut) f = 1f - (1f - f) * (1f - f);
        else if (method == Method.EaseInOut) f = f * f * (3f - 2f * f);
        OnUpdate(f);
    }

    protected abstract void OnUpdate(float factor);

    public void PlayForward() { Play(1f); }
    public void PlayReverse() { Play(-1f); }

    void Play(float direction)
    {
        mDirection = direction;
        enabled = true;
    }

    // Back to the start of the way it last played, with the delay to wait again.
    public void ResetToBeginning()
    {
        mStartTime = -1f;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor);
    }

    public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStartTime = -1f;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }
    protected override void OnUpdate(float f) { value = from * (1f - f) + to * f; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float f) { transform.localScale = from * (1f - f) + to * f; }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float f) { transform.localRotation = Quaternion.Euler(from * (1f - f) + to * f); }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    public Color value
    {
        get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : Color.white; }
        set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
    }
    protected override void OnUpdate(float f) { value = Color.Lerp(from, to, f); }
}

// Runs the alpha of the widget or panel on its object.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) return w.alpha;
            UIPanel p = GetComponent<UIPanel>();
            return p != null ? p.alpha : 1f;
        }
        set
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) w.alpha = value;
            UIPanel p = GetComponent<UIPanel>();
            if (p != null) p.alpha = value;
        }
    }
    protected override void OnUpdate(float f) { value = Mathf.Lerp(from, to, f); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f) { comp.value = alpha; comp.enabled = false; }
        return comp;
    }
}
