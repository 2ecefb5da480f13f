/*
 * Shows a help-request marker on the ocean map. Tapping it opens ExploreHelpController for this
 * marker, and OnHelpFinish plays the finish animation and then destroys it.
 */
using UnityEngine;

namespace Base {
	public class ExploreHelp : OceanItem {
		private const string PREFAB_PATH = "ExploreHelp";
		
		public ExploreHelpInfo HelpInfo {get; private set;}

		private bool isFinished = false;

		public ExploreHelp(LSharpBehavior behavior) : base(behavior) {

		}

		public static ExploreHelp Create(ExploreHelpInfo info) {
			GameObject gameObject = AssetBundleLoad.Instance.CreateGameObject(PREFAB_PATH);
			// Placed before the controller is attached, and Init then sets the same position
			// again.
			gameObject.transform.localPosition = info.Pos;
			LSharpBehavior behavior = LSharpHelper.AddLSharp<LSharpBehavior>(gameObject, PREFAB_PATH, true);
			ExploreHelp thisCtrl = (ExploreHelp)behavior.GetController();
			thisCtrl.Init(info);
			return thisCtrl;
		}
		
		public void Init(ExploreHelpInfo info) {
			SetPosition(info.Pos);
			HelpInfo = info;
		}

		protected override void OnTap(Gesture gesture) {
			// Checked before base.OnTap, so a finished marker ignores taps completely while its
			// finish animation plays.
			if (isFinished) {
				return;
			}
			base.OnTap(gesture);
			
			PlayClickAnim();
			ExploreHelpController.Create(this);
		}

		public void OnHelpFinish() {
			isFinished = true;
			PlayAnimation("finish_next", () => {
				Destroy(gameObject);
			});
		}
	}
}
