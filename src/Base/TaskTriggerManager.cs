/*
 * Loads mainline trigger rows, each a line id, begin id and open level. OnTrigger runs on level-up
 * and when MainTaskManager loads player data. It broadcasts "check_task_trigger" with every line
 * id whose open level has been reached. Receivers filter out lines they already know.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
	public class TaskTriggerConfig
	{
		public int ID{ get; private set; }
		public int BeginID{ get; private set; }
		public int OpenLevel{ get; private set; }

		public TaskTriggerConfig(JsonValue json)
		{
			ID = json["id"].GetInt();
			BeginID = json["beginId"].GetInt();
			OpenLevel = json["openLevel"].GetInt();
		}

		/// <summary>
		/// Inclusive: a player exactly at OpenLevel qualifies.
		/// </summary>
		public bool IsEnable()
		{
			return PlayerLevelManager.Instance.currentLevel >= OpenLevel;
		}
	}


	public class TaskTriggerManager : LMonoBehaviour 
	{

		const string CONFIG_PATH = "GameConfigMainline";

		public static TaskTriggerManager Instance;

		List<TaskTriggerConfig> triggerList = new List<TaskTriggerConfig>();

		public TaskTriggerManager(LSharpBehavior behavior) : base(behavior)
		{
			Instance = this;

			EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
			EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
			EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up", OnLevelUp);
		}

		void Init()
		{
			JsonValue json = BJUtility.LoadJsonConfig(CONFIG_PATH)["root"];
			for (int i = 0; i < json.GetLength(); i++)
			{
				var obj = new TaskTriggerConfig(json.Get(i));
				triggerList.Add(obj);
			}
		}

		void Clear()
		{
			Instance = null;
			triggerList.Clear();

			EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
			EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
			EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", OnLevelUp);
		}

		/// <summary>
		/// Returns -1 when no row has that line id.
		/// </summary>
		public int GetBeginId(int lineId)
		{
			for (int i = 0; i < triggerList.Count; i++)
			{
				if (triggerList[i].ID == lineId)
					return triggerList[i].BeginID;
			}

			return -1;
		}

		/// <summary>
		/// Both level values are ignored; the whole list is re-evaluated.
		/// </summary>
		void OnLevelUp(int pre, int cur)
		{
			OnTrigger();
		}

		public void OnTrigger()
		{
			var newList = new List<int>();

			for (int i = 0; i < triggerList.Count; i++)
			{
				if (triggerList[i].IsEnable())
					newList.Add(triggerList[i].ID);
			}

			EventNotificationCenter.GetInstance().Broadcast("check_task_trigger", newList);
		}
	}

}
