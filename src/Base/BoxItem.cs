/*
 * Drives one box slot widget. The constructor caches its child widgets and routes both the box's
 * own button and the cost button to the single onClick callback. The setters show the reward
 * sprite, the diamond cost, the lock state and the countdown. Refresh first wipes every element
 * and onClick through Reset, so properties and onClick must be set after Refresh or Create, never
 * before.
 */
using UnityEngine;
using Holoville.HOTween;

namespace Base
{
	public class BoxItem : LMonoBehaviour
	{
		private const string GUI_PATH = "BoxItem";

		private Transform bgTrans;
		private UISprite unlockSpr, lockSpr;
		private GameObject resObj;
		public UISprite resSpr;
		private UILabel resLabel;
		private UIButton lockBtn, costBtn;
		private UILabel costFree, costNum, timeLabel;

		public EventNotificationCenter.Callback onClick = null;

		private int resId = 0;
		private bool preUnlock = false;

		public BoxItem(LSharpBehavior behavior) : base(behavior) {
			bgTrans = behavior.GetCtrl("Bg").transform;

			unlockSpr = behavior.GetSprite("UnlockSpr");
			lockSpr = behavior.GetSprite("LockSpr");

			resObj = behavior.GetCtrl("Res");

			resSpr = behavior.GetSprite("Res_Spr");

			lockBtn = GetComponent<UIButton>();
			costBtn = behavior.GetBtn("CostBtn");

			costFree = behavior.GetLabel("CostFree");
			costFree.text = LanguageTool.GetText("time_free");
			costNum = behavior.GetLabel("CostNum");

			timeLabel = behavior.GetLabel("Time");

			EventDelegate.Add(lockBtn.onClick, OnClick);
			EventDelegate.Add(costBtn.onClick, OnClick);
		}

		public static BoxItem Create(GameObject parent, bool unlock) {
			GameObject obj = AssetBundleLoad.Instance.CreateGameObject (GUI_PATH);
			UIHelper.ResetTransform(obj, parent, true);
			BoxItem box = LSharpHelper.GetLSharp<BoxItem>(obj);
			box.Refresh(unlock);

			obj.name = "Touch_Box";
			
			return box;
		}

		/// <summary>
		/// The sprite name is reloaded only when the id changes, but visibility is recomputed on
		/// every set, and any id of 0 or below hides the sprite.
		/// </summary>
		public int ResId {
			set {
				if (resId != value) {
					resId = value;
					resSpr.spriteName = GlobalFormat.KnapsackItemFormat(resId);
					resSpr.MakePixelPerfect();
				}
				resSpr.enabled = resId > 0;
			}
			get {
				return resId;
			}
		}

		/// <summary>
		/// A negative value hides the cost button. A value of 0 shows the button with the free
		/// label and no number. A positive value such as 5 shows the button with the text 5.
		/// </summary>
		public int Diamond {
			set {
				costBtn.gameObject.SetActive(value >= 0);
				costFree.enabled = value == 0;
				costNum.gameObject.SetActive(value > 0);
				costNum.text = value.ToString();
			}
		}

		public bool PreUnlock {
			set {
				preUnlock = value;
				unlockSpr.enabled = value;
				lockSpr.enabled = !value;
			}
		}

		public int CountDown {
			set {
				timeLabel.text = Timer.GetFormatCostTime(value);
			}
		}

		public float BgScale {
			set {
				bgTrans.localScale = Vector3.one * value;
				resSpr.transform.localPosition = new Vector3(0, 10, 0);
			}
		}

		/// <summary>
		/// A locked box keeps its own button clickable and shows nothing else until the setters
		/// run. An unlocked box disables that button and shows the reward container with an empty
		/// time label.
		/// </summary>
		public void Refresh(bool unlock) {
			Reset();
			lockBtn.enabled = !unlock;
			if (unlock) {
				resObj.SetActive(true);
				timeLabel.gameObject.SetActive(true);
				timeLabel.text = string.Empty;
			}
		}

		public void AddDelay(float delay) {
			foreach (OpenItem item in GetComponents<OpenItem>()) {
				item.delay += delay;
			}
		}

		//Event
		private void OnClick() {
			if (onClick != null)
				onClick();
		}

		private void Reset() {
			unlockSpr.enabled = lockSpr.enabled = false;
			resObj.SetActive(false);
			resSpr.enabled = false;
			costBtn.gameObject.SetActive(false);
			costNum.gameObject.SetActive(false);
			costFree.enabled = false;
			timeLabel.gameObject.SetActive(false);
			onClick = null;
		}
		
		public override void OnDestroy() {
			base.OnDestroy();
			
			HOTween.Kill(resSpr);
		}
	}
}
