/*
 * Holds the next online gift from the server: its id and the time it becomes claimable. Load needs
 * OnlineGiftManager's gift configs already loaded, because it reads the next gift's Cd.
 */
using UnityEngine;

namespace Base
{
	public class OnlineGiftData
	{
		public OnlineGiftData ()
		{
		}

		public void Load (JsonValue json)
		{
			nextId = json.Get ("nextId").GetInt();

			if (nextId != -1)
			{
				// Claim time is now plus the gift's Cd minus online time saved earlier. For
				// example, with Cd 300 and 120 saved, the gift is ready 180 after now.
				nextRewardTime = GameManager.GetInstance().GetCurrentTime() + OnlineGiftManager.Instance.GetGiftConfigById(nextId).Cd - SessionManager.GetInstance().GetOnlineTime();
			}
			else
			{
				// nextId -1 means no gift remains, so the saved online time is reset to 0.
				SessionManager.GetInstance().SetOnlineTime(0);
				SessionManager.GetInstance().Save();
			}
		}

		/// <summary>
		/// 当前倒计时 领取奖励ID
		/// </summary>
		public int nextId
		{
			get;private set;
		}

		/// <summary>
		/// 下一次奖励的具体时间 
		/// </summary>
		public long nextRewardTime
		{
			get;private set;
		}

		/// <summary>
		/// 获取领取的奖励的ID
		/// </summary>
		/// <returns></returns>
		public int GetRewardId() 
		{
			return nextId;
		}

		/// <summary>
		/// 获取领取倒计时时间
		/// </summary>
		/// <returns></returns>
		public long GetRewardTime() 
		{
			return nextRewardTime;
		}
	}
}
