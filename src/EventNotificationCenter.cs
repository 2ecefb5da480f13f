/*
 * Keeps one lazily created table that maps each event name to a single multicast delegate. The
 * AddListener overloads combine a handler into its name's entry, and the RemoveListener overloads
 * take it out. Each Broadcast overload looks the name up and calls the entry only when its
 * delegate type matches the overload's own callback type.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Named events with zero to two typed arguments. A listener is called only by a broadcast of
/// the same name and argument types; removing the last listener of a name drops the name.
/// </summary>
public class EventNotificationCenter
{
    public delegate void Callback();
    public delegate void Callback<T>(T arg1);
    public delegate void Callback<T, U>(T arg1, U arg2);
    public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

    private static EventNotificationCenter instance_ = null;

    /// <summary>
    /// Holds one delegate per name, so all listeners of a name must share one callback type.
    /// </summary>
    public Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static EventNotificationCenter GetInstance()
    {
        if (instance_ == null)
        {
            instance_ = new EventNotificationCenter();
        }
        return instance_;
    }

    private void Add(string eventType, Delegate handler)
    {
        Delegate d;
        // For a new name d stays null, and Delegate.Combine(null, handler) stores the handler
        // itself. Adding the same handler twice makes it run twice per broadcast.
        eventTable.TryGetValue(eventType, out d);
        // Delegate.Combine throws ArgumentException when the stored delegate has another type,
        // e.g. a Callback<int> added under a name holding a Callback.
        eventTable[eventType] = Delegate.Combine(d, handler);
    }

    private void Remove(string eventType, Delegate handler)
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d))
        {
            return;
        }
        // Delegate.Remove takes out the last occurrence of the handler and gives null when nothing
        // is left.
        d = Delegate.Remove(d, handler);
        if (d == null)
        {
            eventTable.Remove(eventType);
        }
        else
        {
            eventTable[eventType] = d;
        }
    }

    private Delegate Find(string eventType)
    {
        Delegate d;
        eventTable.TryGetValue(eventType, out d);
        return d;
    }

    public void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
    public void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
    public void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }

    public void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
    public void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
    public void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }

    public void Broadcast(string eventType)
    {
        // The as cast gives null for a stored delegate of another type, so a broadcast with other
        // argument types does nothing and throws nothing.
        Callback callback = Find(eventType) as Callback;
        if (callback != null)
        {
            // Handlers run in the order they were added; an exception in one stops the ones after
            // it.
            callback();
        }
    }

    public void Broadcast<T>(string eventType, T arg1)
    {
        Callback<T> callback = Find(eventType) as Callback<T>;
        if (callback != null)
        {
            callback(arg1);
        }
    }

    public void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        Callback<T, U> callback = Find(eventType) as Callback<T, U>;
        if (callback != null)
        {
            callback(arg1, arg2);
        }
    }
}
