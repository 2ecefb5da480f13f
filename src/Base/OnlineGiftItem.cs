/*
 * Entry-point icon for the online gift. On construction it destroys itself when no gift remains or
 * the player's level is below OpenOnlineGift. Otherwise it shows a countdown that switches to an
 * effect when the gift is ready. While counting, it saves elapsed progress to the session every
 * 100 ticks, and OnlineGiftData.Load subtracts that value to resume after a restart. Clicking the
 * icon opens the gift panel.
 */
using UnityEngine;
using System.Collections;

namespace Base
{
	public class OnlineGiftItem : LMonoBehaviour
	{
		public static OnlineGiftItem Instance;
		private GameObject effect;
		private OnlineGiftData curData;
		private UILabel timeLabel;
		private long countTime;
		private UISprite Icon;
		private UIGrid parentGrid;
		Coroutine cor;

		public OnlineGiftItem(LSharpBehavior behavior):base(behavior)
		{
			Instance = this;
			parentGrid = mBehavior.GetComponentInParent<UIGrid>();
			timeLabel = mBehavior.GetLabel("TimeLabel");
			UIHelper.SetBlueOutlineLabel (timeLabel);
			Icon = mBehavior.GetSprite("Icon");
			effect = mBehavior.GetCtrl("Effect");
			UIButton btn = mBehavior.GetComponent<UIButton>();
			EventDelegate.Add(btn.onClick, OnOnlineGiftClick);
			CheckOnlineGift();
			EffectHelper.AdjustModel (gameObject);
		}

		public void CheckOnlineGift()
		{
			if(OnlineGiftManager.Instance.GetOnlineGiftData().nextId == -1||PlayerLevelManager.Instance.currentLevel<GameConfigValuesManager.Instance.GetIntValue("OpenOnlineGift"))
			{
				GameObject.Destroy(gameObject);
				// The grid is flagged to reposition so the remaining icons close the gap.
				parentGrid.repositionNow = true;
			}
			else
			{
				Refrash(OnlineGiftManager.Instance.GetOnlineGiftData());
				gameObject.SetActive(true);
			}
		}

		IEnumerator _CD()
		{
			ActiveEffect(false);
			long cd = curData.nextRewardTime - GameManager.GetInstance().GetCurrentTime();
			// This local counts 0.1 s ticks and hides the field of the same name.
			int countTime = 0;
			while (cd > 0)
			{
				timeLabel.text = Timer.GetFormatTime(cd, false);
				yield return new WaitForSeconds(0.1f);
				countTime++;
				// 100 ticks of 0.1 s is about 10 s between saves. The saved value is Cd minus
				// remaining; for example, Cd 300 with 240 left saves 60.
				if (countTime == 100)
				{
					SessionManager.GetInstance().SetOnlineTime(OnlineGiftManager.Instance.GetGiftConfigById(curData.nextId).Cd - cd);
					SessionManager.GetInstance().Save();
					countTime = 0;
				}
				cd = curData.nextRewardTime - GameManager.GetInstance().GetCurrentTime();
			}
			// When the countdown ends, the saved online time equals the full Cd, so Load computes
			// a claim time of now.
			SessionManager.GetInstance().SetOnlineTime(OnlineGiftManager.Instance.GetGiftConfigById(curData.nextId).Cd);
			SessionManager.GetInstance().Save();
			ActiveEffect(true);
		}

		private void RefreshDst()
		{
			if (cor != null)
			{
				StopCoroutine(cor);
				cor = null;
			}
			cor = StartCoroutine(_CD());
		}

		public void Refrash(OnlineGiftData data)
		{
			curData = data;
			countTime = data.nextRewardTime - GameManager.GetInstance().GetCurrentTime();
			// When the claim time has already passed, the ready effect is shown directly and no
			// coroutine starts.
			if (countTime > 0)
			{
				RefreshDst();
			}
			else
			{
				ActiveEffect(true);
			}
		}

		public void ActiveEffect(bool active)
		{
			// The icon and time label are visible only when the effect is hidden, and the reverse.
			Icon.gameObject.SetActive(!active);
			effect.SetActive(active);
			timeLabel.gameObject.SetActive(!active);
		}

		private void OnOnlineGiftClick()
		{
			OnlineGiftController.Create();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			Instance = null;
		}
	}
}
