/*
 * Broadcasts per-id notify events and keeps OpButtons by key.
 */
using System.Collections.Generic;
using Base;
using UnityEngine;

namespace Base
{
	public class NotifyManager : LMonoBehaviour
	{
		public static NotifyManager Instance;
		Dictionary<int, OpButton> OpBtnDict = new Dictionary<int, OpButton>();

		
		public NotifyManager (LSharpBehavior behavior): base (behavior)
		{
			Instance = this;
			EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
		}

		public  void Notify (int id)
		{
			EventNotificationCenter.GetInstance ().Broadcast (NotifyEventName (id));
		}

		public static string NotifyEventName (int id)
		{
			// For example, id 12 gives "notify_event_12", the name an OpButton listens on for its
			// nav id.
			return string.Format ("{0}_{1}", "notify_event", id);
		}

		/// <summary>
		/// A second save under the same key replaces the first.
		/// </summary>
		public void SaveOpBtn(int key, OpButton opBtn)
		{
			if(OpBtnDict.ContainsKey(key))
			{
				OpBtnDict.Remove(key);
			}
			OpBtnDict.Add(key, opBtn);
		}

		/// <summary>
		/// Returns null for an unknown key.
		/// </summary>
		public OpButton GetOpBtn(int key)
		{
			OpButton op = null;
			if(OpBtnDict.ContainsKey(key))
			{
				op = OpBtnDict[key];
			}

			return op;
		}

		public void Clear()
		{
			Instance = null;
			OpBtnDict.Clear();
			EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
		}
	}
}
