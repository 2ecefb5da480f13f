/*
 * Drives the level-up popup through three screens kept in steps: a congratulation animation, the
 * summed rewards, and the list of unlocked buildings and resources. Create loads the panel, and
 * Refresh fills the rewards and, through RefreshNew, the unlock lists. curStep advances on each
 * mask click, or automatically once after six seconds on the first screen. Reaching 3, or reaching
 * the unlock screen with nothing unlocked, ends the UI component.
 */
using UnityEngine;
using System.Collections.Generic;
using SystemObject = System.Object;
using System.Collections;
using System;
using Basic;

namespace Base
{
	public partial class LevelUpPanelController : LMonoBehaviour
	{
		const string GUI_PATH = "LevelUpPanel";

		List<GameObject> steps = new List<GameObject>();
		RewardInfo sumReward = new RewardInfo();

		const float animMaxTime = 6f;
		float animTime;

		List<int> buildPerformList = new List<int>();//升级解锁的建筑IdList
		Dictionary<int,int> idToNum = new Dictionary<int, int>();//Id对应此升级中的个数
		List<int> resList = new List<int>();//升级解锁的资源解锁列

		public static LevelUpPanelController Instance;

		UIButton maskBtn;
		BoxCollider maskCollider;
		int curStep;
		TweenAlpha dayBG;
		TweenAlpha nightBG;
		int oldIndex;//老解锁

		public LevelUpPanelController(LSharpBehavior behavior) : base(behavior)
		{
			Instance = this;

			InitCom();
			UIManager.GetInstance().CreateTopLayer(gameObject.transform);
			gameObject.GetComponent<UIPanel>().sortingOrder++;
			StartCoroutine(Update ());
		}

		public static void Create(int preLevel,int currentLevel){
			var obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
			LSharpHelper.GetLSharp<LevelUpPanelController>(obj).Refresh(preLevel,currentLevel);
		}

		/// <summary>
		/// Every second, turns the mask collider back on if it was disabled, so clicks are accepted
		/// again.
		/// </summary>
		IEnumerator Update ()
		{
			while(true)
			{
				yield return new WaitForSeconds(1);
				if(!maskCollider.enabled)
				{
					maskCollider.enabled = true;
				}
			}
		}

		void OnMaskClick()
		{
			curStep += 1;
			
			// Clicks after the close request are ignored.
			if(curStep > 3)
			{
				return;
			}
			
			if(curStep == 3)
			{
				mBehavior.GetComponent<UIComponent>().End();
			}
			else
			{
				ShowStep();
			}
		}

		void ShowStep()
		{
			steps[0].SetActive(curStep == 0);
			steps[1].SetActive(curStep == 1);
			if(curStep == 1){
				steps[1].GetComponent<UITweener>().PlayForward();
			}
			if(curStep == 2){
				var topCount = buildPerformList.Count + resList.Count;
				if(topCount > 0)
				{
					// An empty unlock list closes the panel instead of showing an empty third
					// screen.
					steps[2].SetActive(curStep == 2);
					openGrid.Resize(buildPerformList.Count + resList.Count,true,false);
				}
				else
				{
					gameObject.GetComponent<UIComponent>().End();
				}
			}
		}


		IEnumerator _WaitForStep1Anim()
		{
			// Counts up frame time until it passes animMaxTime, then advances only if no click has
			// already left the first screen.
			while (animTime <= animMaxTime)
			{
				animTime += Time.deltaTime;
				yield return 1;
			}
			if(curStep == 0)
			{
				OnMaskClick();
			}
		}

		void OnInitializeRewardItem(GameObject obj,int index)
		{
			LSharpHelper.GetLSharp<KnapsackItemController>(obj).format = "X{0}";
			LSharpHelper.GetLSharp<KnapsackItemController>(obj).Refresh(sumReward.GetItems()[index],false);
		}

		void OnInitializeOpenItem(GameObject obj,int index)
		{
			// Grid indexes cover buildings first and then resources; for example, with three
			// buildings and oldIndex 2, indexes 0 and 1 are marked new, 2 is not, and 3 maps to
			// resList[0].
			if(index < buildPerformList.Count)
			{
				var performId = buildPerformList[index];
				LSharpHelper.GetLSharp<LevelUpUnlockItemController>(obj).SetBuild(performId,idToNum[performId],index < oldIndex);
			}
			else
			{
				var resId = resList[index - buildPerformList.Count];
				LSharpHelper.GetLSharp<LevelUpUnlockItemController>(obj).SetRes(resId);
			}
		}

		void Refresh(int preLevel,int currentLevel){
			// Even levels fade in the day background, odd levels the night background.
			if(currentLevel % 2 == 0)
			{
				dayBG.PlayForward();
			}
			else
			{
				nightBG.PlayForward();
			}
			AudioManager.Instance.PlaySound("level_up");
			levelLabel.text = currentLevel.ToString();
			// The rewards of every level passed are merged, so a jump from 3 to 5 sums the level 4
			// and level 5 rewards.
			for(int i = preLevel + 1;i <= currentLevel;i ++)
			{
				var reward = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(i).Reward;
				for(int j = 0;j < reward.GetItems().Count;j ++)
				{
					sumReward.AddItem(reward.GetItems()[j]);
				}
				for(int u = 0;u < reward.GetBuildItems().Count;u ++)
				{
					sumReward.AddBuildItem(reward.GetBuildItems()[u]);
				}
			}
			RewardManager.Instance.ProcessCurrency(sumReward);
			rewardGrid.Resize(sumReward.GetItems().Count,false,false);
			if(sumReward.GetItems().Count > 0)
			{
				mBehavior.GetLabel("GetLabel").text = LanguageTool.GetText("level_up_get_label");
			}
			RefreshNew(preLevel,currentLevel);
		}
		void RefreshNew(int preLevel,int curLevel)
		{
			var curLevelBuildCountDic = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(curLevel).GetOpenBuildDic();
			var preLevelConfig = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(preLevel);
			var oldBuildList = new List<int>();
			var newBuildList = new List<int>();

			foreach(var buildId in curLevelBuildCountDic.Keys)
			{
				var countFromPreLevel = preLevelConfig.GetBuildLimitCountById(buildId);
				var countFromCurLevel = curLevelBuildCountDic[buildId];
				// add is the growth in the building's count limit; for example, 0 to 2 is a first
				// unlock of two, and 1 to 3 is a further two.
				var add = countFromCurLevel - countFromPreLevel;
				//无变化
				if(add == 0)
				{
					continue;
				}
				var config = BuildingManager.Instance.GetBuildingConfigByID(buildId);
				//第一次解锁
				if(countFromPreLevel == 0)
				{
					AddBuildNum(oldBuildList,config.PerformId,add);
				}
				else
				{
					AddBuildNum(newBuildList,config.PerformId,add);
				}
			}
			// First unlocks go before increased limits, and oldIndex marks where they end, so only
			// they get the New badge.
			buildPerformList.AddRange(oldBuildList);
			oldIndex = oldBuildList.Count;
			buildPerformList.AddRange(newBuildList);
			//Resource
			int id,levelLimit;
			for (int i = 0,max = ResourcesManager.Instance.GetResourcesIdList().Count;i < max; i++) {
				id = ResourcesManager.Instance.GetResourcesIdList()[i];
				levelLimit = ResourcesManager.Instance.GetResourcesConfigById(id).OpenLevel;
				// A resource counts as newly unlocked when its OpenLevel lies in (preLevel,
				// curLevel]; going from 4 to 6, levels 5 and 6 qualify but 4 does not.
				if(preLevel < levelLimit && levelLimit <= curLevel)
				{
					resList.Add(id);
				}
			}
		}

		/// <summary>
		/// Keeps each perform id once per list but sums its counts in idToNum, so building ids
		/// sharing a perform id show one cell with a combined count.
		/// </summary>
		void AddBuildNum(List<int> list,int performId,int num)
		{
			if(!list.Contains(performId))
			{
				list.Add(performId);
			}
			if(!idToNum.ContainsKey(performId))
			{
				idToNum.Add(performId,0);
			}
			idToNum[performId] += num;
		}

		public override void OnDestroy()
		{
			Instance = null;
			base.OnDestroy();
		}
	}
}
