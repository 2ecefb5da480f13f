/*
 * Shows a tappable treasure box on the ocean map and turns a tap into a reward roulette. Create
 * spawns the prefab and gets the controller from the behaviour, then Init places the box and sets
 * its quality from its ExploreBoxInfo. OnTap gets the reward from WorldMapManager, either as the
 * player's current explore event or as a separate box reward request. CreateRoullete plays the
 * open animation, destroys the box and hands the parsed items to RouletteController, while an
 * expired box is destroyed instead of opened.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Base {
	public class ExploreBox : OceanItem {
		private const string PREFAB_PATH = "ExploreBox";
		
		/// <summary>
		/// Shared by every box, so while one box waits for its reward or animation no other box
		/// reacts to taps; it is cleared when the get animation ends and in OnDestroy.
		/// </summary>
		private static bool isOpening = false;
		
		private ExploreBoxInfo boxInfo;
		private BoxController boxCtrl;
		private bool isUsed = false;

		public ExploreBox(LSharpBehavior behavior) : base(behavior) {
			boxCtrl = BoxController.Create(mBehavior.GetCtrl("Model"));
		}

		public static ExploreBox Create(ExploreBoxInfo info) {
			GameObject gameObject = AssetBundleLoad.Instance.CreateGameObject(PREFAB_PATH);
			LSharpBehavior behavior = LSharpHelper.AddLSharp<LSharpBehavior>(gameObject, PREFAB_PATH, true);
			ExploreBox thisCtrl = (ExploreBox)behavior.GetController();
			thisCtrl.Init(info);
			return thisCtrl;
		}

		public void Init(ExploreBoxInfo info) {
			if (!info.IsSave()) {
				OnOpenFaild();
				return;
			}
			
			SetPosition(info.Pos);
			boxCtrl.Init(info.IsSelf ? BoxQuality.Best : BoxQuality.Good);
			// Random yaw between -45 and 90 degrees.
			transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(-45f, 90f), 0);

			boxInfo = info;
		}

		protected override void OnTap(Gesture gesture) {
			if (!boxInfo.IsSave()) {
				OnOpenFaild();
				return;
			}
			if (isOpening) {
				return;
			}
			base.OnTap(gesture);
			if (isUsed) {
				return;
			}
			
			isUsed = true;
			isOpening = true;
			// Reference comparison: only the exact info object held by the current explore event
			// goes through ExploreEvent; any other box requests its own reward, and OnOpenFaild
			// destroys it if that request fails.
			if (!WorldMapManager.Instance.Explore.IsNull && WorldMapManager.Instance.Explore.BoxInfo == boxInfo) {
				WorldMapManager.Instance.ExploreEvent(CreateRoullete);
			}
			else {
				WorldMapManager.Instance.RequestBoxReward(boxInfo, CreateRoullete, OnOpenFaild);
			}
		}

		private void CreateRoullete(JsonValue json) {
			TaskEventManager.Instance.OnExploreBox();
			PlayEffect("open");
			// The reward is parsed only after the get animation ends, and isOpening is released
			// last, once the roulette exists.
			boxCtrl.PlayGet(() => {
				Destroy(gameObject);
				
				List<KnapsackItem> itemList = new List<KnapsackItem>();
				JsonValue obj = json.Get("boxInfo");
				for (int i=0; i<obj.GetLength(); i++) {
					itemList.Add(KnapsackItem.Create(obj.Get(i)));
				}
				int sub = json.Get("rewardSub").GetInt();
				RouletteController.Create(itemList, sub);
				isOpening = false;
			});
		}

		private void OnOpenFaild() {
			Destroy(gameObject);
		}
		
		public override void OnDestroy() {
			isOpening = false;
			base.OnDestroy();
		}
	}
}
