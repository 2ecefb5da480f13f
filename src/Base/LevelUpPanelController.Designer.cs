using System;
using UnityEngine;
using SystemObject = System.Object;

namespace Base
{
	public partial class LevelUpPanelController
	{
		UILabel levelLabel;
		UIGridEx rewardGrid;
		GameObject nightEffect;
		UIGridEx openGrid;

		void InitCom()
		{
			steps.Add(mBehavior.GetCtrl("Step_1"));
			steps.Add(mBehavior.GetCtrl("Step_2"));
			steps[1].SetActive(false);
			nightEffect = mBehavior.GetCtrl("LevelUpPanel_night_effect");

			maskBtn = mBehavior.GetBtn("MaskBtn");
			maskCollider = maskBtn.GetComponent<BoxCollider>();
			EffectHelper.AdjustModel(nightEffect);
			levelLabel = mBehavior.GetLabel("LevelLabel");
			rewardGrid = mBehavior.GetChildComponent<UIGridEx>("RewardGrid");
			rewardGrid.onInitializeItem = OnInitializeRewardItem;
			steps.Add(mBehavior.GetCtrl("Step_3"));
			steps[2].SetActive(false);
			openGrid = mBehavior.GetChildComponent<UIGridEx>("OpenGrid");
			openGrid.onInitializeItem = OnInitializeOpenItem;
			ShowStep();

			EventDelegate.Add(maskBtn.onClick,OnMaskClick);

			StartCoroutine(_WaitForStep1Anim());

			mBehavior.GetLabel("CongraLabel").text = LanguageTool.GetText("level_congra");
			mBehavior.GetLabel("UnlockLabel").text = LanguageTool.GetText("level_unlock");

			var animSpeed = 1f;
			mBehavior.GetCtrl("shengjidonghua").GetComponent<Animation>()["shengjidonghua"].speed = animSpeed;
			mBehavior.GetCtrl("AnimEffect").GetComponent<Animator>().speed = animSpeed;
			EffectHelper.Create("LevelUpPanel_effect_2", mBehavior.GetCtrl("Step_2").transform, 0);
			dayBG = mBehavior.GetCtrl("BG_1").GetComponent<TweenAlpha>();
			nightBG = mBehavior.GetCtrl("BG_2").GetComponent<TweenAlpha>();
		}
	}
}
