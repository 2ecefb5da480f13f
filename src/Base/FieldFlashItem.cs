/*
 * Shows a field's production progress: its name, the remaining time, a fill bar, and either a free
 * button or a diamond button plus a fertilizer button. Every button ends in onClick, with 0 for
 * the free and diamond paths and 1 for fertilizer.
 */
using UnityEngine;
using System;

namespace Base
{
	public class FieldFlashItem : LMonoBehaviour
	{
		public Action<int> onClick;

		private UISprite bar;
		private UILabel resName;
		private UILabel timeLabel;
		private UIButton freeBtn, diamondBtn, fertilizerBtn;
		private UILabel diamondLabel, fertilizerLabel;

		private int diamond;

		public FieldFlashItem(LSharpBehavior behavior)
			: base(behavior) {
			bar = mBehavior.GetSprite("Bar");
			resName = mBehavior.GetLabel("Info_Name");
			timeLabel = mBehavior.GetLabel("Info_Time");
			UIHelper.FullStatus(timeLabel, ColorType.RedOutline);
			
			diamondLabel = mBehavior.GetLabel("Info_Diamond_Label");
			
			mBehavior.GetLabel("Info_Free_Label").text = LanguageTool.GetText("time_free"); 
			fertilizerLabel = mBehavior.GetLabel("Info_Fertilizer_Label");

			freeBtn = mBehavior.GetBtn("Info_Free");
			diamondBtn = mBehavior.GetBtn("Info_Diamond"); 
			fertilizerBtn = mBehavior.GetBtn("Info_Fertilizer");
			
			Follow = GetComponent<FollowTarget>();
			
			EventDelegate.Add(freeBtn.onClick, OnFreeClick);
			EventDelegate.Add(diamondBtn.onClick, OnDiamondClick);
			EventDelegate.Add(fertilizerBtn.onClick, OnFertilizerClick);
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
			// Set activates the item first, so calling it also shows a hidden item.
			Enabled = true;
			Refresh(name);
			RefreshTime(countDown, totalTime);
		}
		
		/// <summary>
		/// Nothing updates once countDown reaches 0, so the last values stay on screen. The diamond
		/// price comes from the whole seconds left, and a price of 0 or less shows only the free
		/// button. With 30 of 120 seconds left, the bar fills to 0.25.
		/// </summary>
		public void RefreshTime(float countDown, float totalTime) {
			if (countDown > 0) {
				timeLabel.text = Timer.GetFormatTime((long)countDown, true);
				diamond = TimeCostManager.Instance.GetDiamondNumByTime(TimeCostType.Produce, (int)countDown);
				bool freeB = diamond <= 0; 
				freeBtn.gameObject.SetActive(freeB);
				diamondBtn.gameObject.SetActive(!freeB);
				fertilizerBtn.gameObject.SetActive(!freeB);
				if (!freeB) {
					diamondLabel.text = diamond.ToString();
					fertilizerLabel.text = "1";
				}
				bar.fillAmount = totalTime > 0 ? countDown / totalTime : 0; 
			}
		}
		
		//针对diamond和free
		private void OnFreeClick() {
			OnDiamondFast();
		}
		/// <summary>
		/// If CostCheck returns true the speed-up runs at once; OnDiamondFast is also handed to
		/// CostCheck.
		/// </summary>
		private void OnDiamondClick() {
			CostInfo costInfo = new CostInfo();
			costInfo.AddItem(KnapsackItem.Create(102, (int)diamond));
			if(RewardManager.Instance.CostCheck(costInfo, true, OnDiamondFast))
                OnDiamondFast();
		}
		/// <summary>
		/// Needs at least one item 100012 in the knapsack; otherwise only a short tip is shown and
		/// onClick does not fire.
		/// </summary>
		private void OnFertilizerClick() {
			CostInfo costInfo = new CostInfo();
			costInfo.AddItem(KnapsackItem.Create(100012, 1));
			if (KnapsackManager.Instance.GetItemNum(100012) > 0)
				OnFertilizerFast();
			else
				WeakTipController.Create(LanguageTool.GetText("化肥不足"));
		}
		
		
		private void OnDiamondFast() {
			ExcuteClick(0);
		}
		
		private void OnFertilizerFast() {
			ExcuteClick(1);
		}
		
		private void ExcuteClick(int type) {
			if(onClick != null)
				onClick(type);
		}
	}
}
