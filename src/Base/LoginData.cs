/*
 * Tracks the player's login activity state: which activity, the login day count, the group, and
 * the ids of configs already claimed.
 */
using System.Collections.Generic;

namespace Base
{
	public class LoginData
	{
		private long loginTime;
		private readonly List<int> getList = new List<int> ();

		public LoginData ()
		{
			loginTime = GameManager.GetInstance ().GetCurrentTime ();
		}

		public LoginData (int activeID, int day)
		{
			ActiveID = activeID;
			Day = day;

			loginTime = GameManager.GetInstance ().GetCurrentTime ();
		}

		public void Load (JsonValue json)
		{
			ActiveID = json.Get ("activeId").GetInt ();
			Day = json.Get ("weekLoginDay").GetInt ();
			JsonUtility.CopyJsonToIntList (json.Get ("data"), getList);
			GroupId = json.Get ("groupId").GetInt ();
		}

		public int ActiveID { get; private set; }

		public int Day { get; private set; }

		public int GroupId { get; set; }

		public bool Contains (int configID)
		{
			return getList.Contains (configID);
		}

		public void Add (int configID)
		{
			// Duplicates are ignored, so getList holds each claimed id at most once.
			if (!Contains (configID))
				getList.Add (configID);
		}

		public int GetGroupId ()
		{
			return GroupId;
		}

		public void SetGroupId (int GroupId_)
		{
			GroupId = GroupId_;
		}

		/// <summary>
		/// Advances the day count by one; nothing here caps it.
		/// </summary>
		public void AddDay ()
		{
			Day++;
		}
	}
}
