/*
 * A roulette wheel that reveals a reward chosen before it spins. Init receives the box reward list
 * and the winning index, shuffles the eight slot indices and lays them out on an arc grid. Index 6
 * shows a pirate, index 7 a world box, and the others an item from the list. The start button
 * spins the wheel and the arrow so that the winning slot ends under the arrow, then grants the
 * reward. Closing before that grants the reward on teardown, and isGot stops it being granted
 * twice.
 */
using Holoville.HOTween;
using System.Collections.Generic;
using UnityEngine;
using Basic;

namespace Base
{
    public class RouletteController : LMonoBehaviour
    {
		private const string GUI_PATH = "RoulettePanel";

		private const int BOX_COUNT = 8;
		private const int PIRATE_SUB = 6;
		private const int BOX_SUB = 7;

		private UIArcGrid rewardGrid;

		private GameObject rudder;
		private GameObject arrow;

        /// <summary>
        /// led light 
        /// </summary>
        private GameObject light;

		private List<KnapsackItem> boxInfoList = new List<KnapsackItem>();
		private int rewardSub;

		private bool isPlaying;
		private bool isGot;

		private List<int> randomList = new List<int>();
		private float time;
		public RouletteController(LSharpBehavior behavior) : base(behavior)
		{
			rewardGrid = mBehavior.GetCtrl("RewardGrid").GetComponent<UIArcGrid>();
			rewardGrid.onInitializeItem = OnInitializeItem;

			rudder = mBehavior.GetCtrl("Roulette_Out");
			arrow = mBehavior.GetCtrl("Arrow");

			light = mBehavior.GetCtrl("LightGroup_2");

			EventDelegate.Add(mBehavior.GetBtn("Roulette").onClick, OnStartClick);

			InitModel();
		}

		public static void Create(List<KnapsackItem> boxList, int rewardSub)
		{
			GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
			LSharpHelper.GetLSharp<RouletteController>(obj).Init(boxList, rewardSub);
		}

		private void InitModel()
		{
			UIRoleController roleCtrl = UIRoleController.GetModelCtrl(mBehavior.GetCtrl("role"));
			roleCtrl.Init(14000);
			roleCtrl.PlayLoopAnim("xiuxian");
			roleCtrl.SetBoxCollider(false);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			if (!isGot)
			{
				GetReward();
			}
		}

		private void GetReward()
		{
			isGot = true;

			// An index inside the item list pays out that item. Otherwise index 7 and index 6 each
			// show a tip and start a world event, and any other index grants nothing.
			if (rewardSub < boxInfoList.Count)
			{
				GetComponent<UIComponent>().End();
				RewardInfo info = new RewardInfo();
				info.AddItem(boxInfoList[rewardSub]);
                RewardListController.Create(info,  RewardTitleType.Box);
			}
			else if (rewardSub == BOX_SUB)
			{
				WeakTipController.Create(LanguageTool.GetText("find_world_box"));
				WorldMapManager.Instance.OnWorldEvent();
			}
			else if (rewardSub == PIRATE_SUB)
			{
				WeakTipController.Create(LanguageTool.GetText("find_world_pirate"));
				WorldMapManager.Instance.OnWorldEvent();
			}
		}
		public void Init(List<KnapsackItem> boxList, int rewardSub)
		{
			boxInfoList = boxList;
			this.rewardSub = rewardSub;
			List<int> list = new List<int>();
			for (int i = 0; i < BOX_COUNT; i++)
			{
				list.Add(i);
			}
			// Draws each remaining index once at random, so randomList is a permutation of 0 to 7
			// and position p on the wheel shows index randomList[p].
			while (list.Count > 0)
			{
				int i = UnityEngine.Random.Range(0, list.Count);
				randomList.Add(list[i]);
				list.RemoveAt(i);
			}
			rewardGrid.Resize(BOX_COUNT);
		}

		private void OnInitializeItem(GameObject obj, int index)
		{
			RouletteItemController ctrl = LSharpHelper.GetLSharp<RouletteItemController>(obj);
			// Slot content follows the shuffled index, so the winning index sits at position
			// randomList.IndexOf(rewardSub).
			if (randomList[index] == BOX_SUB)
			{
				ctrl.InitBox();
			}
			else if (randomList[index] == PIRATE_SUB)
			{
				ctrl.InitPirate();
			}
			else
			{
				ctrl.Init(boxInfoList[randomList[index]]);
			}
		}

		private void OnStartClick()
		{
			if (isPlaying)
			{
				return;
			}
			isPlaying = true;
			float max = mBehavior.GetFloat("DurationMax", 0f);
			float min = mBehavior.GetFloat("DurationMin", 0f);
			// The float Range includes both ends. The int Range for the rounds excludes roundMax,
			// so RoundMin 3 and RoundMax 5 give 3 or 4 turns.
			float duration = UnityEngine.Random.Range(min, max);
			int roundMax = mBehavior.GetInt("RoundMax");
			int roundMin = mBehavior.GetInt("RoundMin");
			float rotationValue = 360 * Random.Range(roundMin, roundMax);
			// This offset brings the winning slot to the pointer. For example, with cellAngle 45,
			// the winner at position 3 and 3 rounds, diff is -135. The wheel turns to 945 degrees
			// and the arrow to -1215, both 225 modulo 360.
			float diff = -rewardGrid.cellAngle * randomList.IndexOf(rewardSub);
			HOTween.To(rudder.transform, duration, 
			           new TweenParms().Prop("localEulerAngles", new Vector3(0, 0, rotationValue + diff)).Ease(EaseType.EaseOutExpo)
					  );
			// Only the arrow tween drives the lights and the payout. Both tweens share the same
			// duration and easing, so they stop together.
			HOTween.To(arrow.transform, duration, 
			           new TweenParms().Prop("localEulerAngles", new Vector3(0, 0, diff - rotationValue)).Ease(EaseType.EaseOutExpo).OnUpdate(LightActive)
			           .OnComplete(GetReward)
			          );
		}

        /// <summary>
        /// toggle the light on / off every "LightChange" seconds 
        /// </summary>
		private void LightActive()
		{
			float lightChangeTime = mBehavior.GetFloat("LightChange", 0f);
			// time adds up frame deltas during the spin. With LightChange 0.2, the light is on
			// from 0 to 0.2 seconds and off from 0.2 to 0.4 seconds.
			light.SetActive(Mathf.FloorToInt(time / lightChangeTime) % 2 == 0);
			time += Time.deltaTime;
		}
    }

	/// <summary>
	/// A wheel slot that shows an item, or only the box or pirate icon, with flags recording which
	/// it is.
	/// </summary>
	public class RouletteItemController : LMonoBehaviour
	{
		private KnapsackItemController rewardItem;
		private GameObject boxIcon;
		private GameObject pirateIcon;
		private bool isPirate;
		private bool isBox;
		private KnapsackItem item; 
		public RouletteItemController(LSharpBehavior behavior) : base(behavior)
		{
			rewardItem = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("ResItem"));
			rewardItem.format = "X{0}";
			boxIcon = mBehavior.GetCtrl("BoxIcon");
			pirateIcon = mBehavior.GetCtrl("PirateIcon");
		}

		public void Init(KnapsackItem item)
		{
			this.item = item;
			rewardItem.Refresh(item, false);
			boxIcon.SetActive(false);
			pirateIcon.SetActive(false);
		}

		public void InitBox()
		{
			isBox = true;
			rewardItem.gameObject.SetActive(false);
			pirateIcon.SetActive(false);
		}

		public void InitPirate()
		{
			isPirate = true;
			rewardItem.gameObject.SetActive(false);
			boxIcon.SetActive(false);
		}

		/// <summary>
		/// A press shows a detail popup for the slot's kind, and the release hides it.
		/// </summary>
		private void OnIconPress(GameObject obj, bool status)
		{
			if (isPirate)
			{
				if (status)
				{
					ItemDetailController.ShowVirtualRes(gameObject, LanguageTool.GetText("roulette_pirate_name"), LanguageTool.GetText("roulette_pirate_detail"));
				}
				else
				{
					ItemDetailController.Hide();
				}
			}
			else if (isBox)
			{
				if (status)
				{
					ItemDetailController.ShowVirtualRes(gameObject, LanguageTool.GetText("roulette_box_name"), LanguageTool.GetText("roulette_box_detail"));
				}
				else
				{
					ItemDetailController.Hide();
				}
			}
			else
			{
				if (status)
				{
					ItemDetailController.ShowResDetail(gameObject, item.GetItemType(), ItemDetailController.ItemDetailType.Res);
				}
				else
				{
					ItemDetailController.Hide();
				}
			}
		}
	}
}
