// Stands in for NGUI's EventDelegate: one entry of a callback list, a delegate or a target's method by name.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    // Set by a view (target and method name), or by code through a delegate.
    public MonoBehaviour target;
    public string methodName;
    Callback mCallback;

    public EventDelegate() { }
    public EventDelegate(Callback call) { mCallback = call; }

    bool Is(Callback call) { return mCallback != null && mCallback.Equals(call); }

    void Execute()
    {
        if (mCallback == null && target != null && !string.IsNullOrEmpty(methodName))
        {
            MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (m == null) { Debug.LogError("EventDelegate: " + target.GetType() + " has no method " + methodName); return; }
            mCallback = (Callback)System.Delegate.CreateDelegate(typeof(Callback), target, m);
        }
        if (mCallback != null) mCallback();
    }

    // A copy is walked, so a callback may change the list.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
            if (del != null) del.Execute();
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        list.Clear();
        return Add(list, callback);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list)
            if (d != null && d.Is(callback)) return d;
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }
}
