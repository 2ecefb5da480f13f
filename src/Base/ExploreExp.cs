/*
 * Shows a one-time experience pickup on the ocean map. The first tap reports the explore event to
 * WorldMapManager, and when the reply arrives the currency reward is applied and an open animation
 * plays before the object destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Base {
	public class ExploreExp : OceanItem {
		private const string PREFAB_PATH = "ExploreExp";

		private bool isUsed = false;

		public ExploreExp(LSharpBehavior behavior) : base(behavior) {
			
		}

		public static ExploreExp Create(ExploreExpInfo info) {
			GameObject gameObject = AssetBundleLoad.Instance.CreateGameObject(PREFAB_PATH);
			LSharpBehavior behavior = LSharpHelper.AddLSharp<LSharpBehavior>(gameObject, PREFAB_PATH, true);
			ExploreExp thisCtrl = (ExploreExp)behavior.GetController();
			thisCtrl.Init(info);
			return thisCtrl;
		}

		public void Init(ExploreExpInfo info) {
			SetPosition(info.Pos);
		}

		protected override void OnTap(Gesture gesture) {
			base.OnTap(gesture);
			if (isUsed) {
				return;
			}

			// Set before the request, so repeated taps while the reply is pending send nothing
			// more.
			isUsed = true;
			WorldMapManager.Instance.ExploreEvent(json => {
				RewardManager.Instance.ProcessCurrency(json, transform);
				StartCoroutine(_PlayOpenEffect());
			});
		}

		/// <summary>
		/// Runs for 2.7 seconds in all: the animated model is hidden after 1.5 seconds and the
		/// whole object is destroyed 1.2 seconds later.
		/// </summary>
		private IEnumerator _PlayOpenEffect() {
			anim[0].Stop();
			anim[0].Play("click");
			PlayEffect("open");
			yield return new WaitForSeconds(1.5f);
			anim[0].gameObject.SetActive(false);
			yield return new WaitForSeconds(1.2f);
			Destroy(gameObject);
		}
	}
}
