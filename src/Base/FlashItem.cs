/*
 * Single-button progress item for production outside fields. It shows a name, the remaining time,
 * a fill bar, and either a diamond price or a free label. On click it checks the diamond cost
 * before passing the price to onClick.
 */
using UnityEngine;

namespace Base
{
	public class FlashItem : LMonoBehaviour
	{
		private const string GUI_PATH = "FlashItem";
		
		public SystemDelegate.IntDelegate onClick;
		
		private UISprite bar;
		private UILabel resName;
		private UILabel timeLabel;
		private UILabel diamondLabel, freeLabel;
		
		private int diamond;

		public FlashItem(LSharpBehavior behavior)
			: base(behavior) {
			bar = mBehavior.GetSprite("Bar");
			resName = mBehavior.GetLabel("Info_Name");
			timeLabel = mBehavior.GetLabel("Info_Time");
			UIHelper.FullStatus(timeLabel, ColorType.RedOutline);
			
			diamondLabel = mBehavior.GetLabel("Info_Diamond");
			freeLabel = mBehavior.GetLabel("Info_Free");
			freeLabel.text = LanguageTool.GetText("time_free"); 

			Follow = GetComponent<FollowTarget>();
			EventDelegate.Add(GetComponent<UIButton>().onClick, OnClick);
		}

		public static FlashItem Create(GameObject parent, string name) {
			GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
			UIHelper.ResetTransform(go, parent, true);
			FlashItem item = LSharpHelper.GetLSharp<FlashItem>(go);
			item.Refresh(name);
			return item;
		}

		public FollowTarget Follow { get; private set; }
		
		public bool Enabled {
			set {
				gameObject.SetActive(value);
			}
		}
		
		public void Refresh(string name) {
			resName.text = name;
		}
		
		public void Set(string name, float countDown, float totalTime) {
			Enabled = true;
			Refresh(name);
			RefreshTime(countDown, totalTime);
		}
		
		/// <summary>
		/// Skipped when countDown is 0 or less, which leaves the earlier values in place. A price
		/// of 0 or less shows the free label instead of the number. The bar shows the remaining
		/// share, so 45 of 90 seconds gives 0.5.
		/// </summary>
		public void RefreshTime(float countDown, float totalTime) {
			if (countDown > 0) {
				timeLabel.text = Timer.GetFormatTime((long)countDown, true);
				diamond = TimeCostManager.Instance.GetDiamondNumByTime(TimeCostType.Produce, (int)countDown);
				bool freeB = diamond <= 0; 
				if(!freeB) {
					diamondLabel.text = diamond.ToString();
				}
				diamondLabel.gameObject.SetActive(!freeB);
				freeLabel.gameObject.SetActive(freeB);
				
				bar.fillAmount = totalTime > 0 ? countDown / totalTime : 0; 
			}
		}
		
		/// <summary>
		/// The check runs with the current price even when that price is 0. A true result fires
		/// onClick at once, and ExcuteClick is also handed to CostCheck.
		/// </summary>
		private void OnClick() {
			CostInfo costInfo = new CostInfo();
			costInfo.AddItem(KnapsackItem.Create(102, (int)diamond));
			if(RewardManager.Instance.CostCheck(costInfo, true, ExcuteClick))
                ExcuteClick();
		}
		
		private void ExcuteClick() {
			if(onClick != null)
				onClick(diamond);
		}
	}
}
