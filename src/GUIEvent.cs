/*
 * Registry of named events for one GameObject. Each event maps listener IDs to callbacks, and
 * TrigerEvent calls every callback of an event with the bound object.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIEvent {
		
	public delegate void FrameDelegate(GameObject go);
	/// <summary>
	/// Passed to every listener; it is null until SetGameObject is called.
	/// </summary>
	GameObject go_;

	//DestroyImpl会执行以下事件
	public const string POST_INIT = "PostInit";
	public const string POST_START = "PostStart";
	
	public const string NEXT_FRAME = "NextFrame";
	public const string ON_RESUME = "OnResume";

	public const string END = "End";
	public const string DESTROY_IMPL = "DestroyImpl";

	public const string ON_PRE_PAGE = "OnPrePage";
	public const string ON_NEXT_PAGE = "OnNextPage";

	//tab页事件（tab页无父节点）
	public const string ACTIVE_TAB = "ActiveTab";
	public const string INACTIVE_TAB = "InActiveTab";
	public const string PRE_CHANGE_TAB = "preChangeTab";
	
	/// <summary>
	/// Event name, then listener ID, then callback.
	/// </summary>
	Dictionary<string, Dictionary<string, FrameDelegate>> eventCache_ = new Dictionary<string, Dictionary<string, FrameDelegate>>();

	public void SetGameObject(GameObject go)
	{
		go_ = go;
	}

	public void AddEventListener(string eventName, FrameDelegate func, string ID)
	{
		// Empty or null event names are ignored.
		if(string.IsNullOrEmpty(eventName)) { return; }
		
		if(!eventCache_.ContainsKey(eventName))
		{
			eventCache_.Add(eventName, new Dictionary<string, FrameDelegate>());
		}
		
		// A second registration under the same ID is dropped and the first callback is kept.
		if(eventCache_[eventName].ContainsKey(ID)) { return; }   

		eventCache_[eventName].Add(ID, func);
	}

	public void RemoveEventListener(string eventName , string ID)
	{
		if(string.IsNullOrEmpty(eventName)) { return; }
		
		if(eventCache_.ContainsKey(eventName) && eventCache_[eventName].ContainsKey(ID))
		{
			eventCache_[eventName].Remove(ID);
		}
	}

	public void RemoveAllListener()
	{
		eventCache_.Clear();
	}
	
	/// <summary>
	/// Unknown names do nothing.
	/// </summary>
	public void TrigerEvent(string eventName)
	{
		if(eventCache_.ContainsKey(eventName))
		{
			Dictionary<string, FrameDelegate> funcDic = eventCache_[eventName];
            if (funcDic != null)
            {
                // Listeners run from a copy, so a callback may add or remove listeners without
                // breaking the loop. The calling order follows the dictionary's order.
                FrameDelegate[] funcs = new FrameDelegate[funcDic.Values.Count];
                funcDic.Values.CopyTo(funcs, 0);
                foreach (FrameDelegate func in funcs)
                {
                    func(go_);
                }
            }
        }
	}
}
