/*
 * Shows a row with a coin amount, an experience amount and two buttons. Each button press is
 * passed on to a public callback that the owner assigns. Create loads the prefab, places it under
 * a parent and fills in the numbers. Refresh can be called again later to update them.
 */
using UnityEngine;
using BJFramework;
using Base;

namespace Base
{
	public class BoxTaskInfoItem : LMonoBehaviour
	{
		private const string GUI_PATH = "BoxTaskInfoItem";

		/// <summary>
		/// The owner assigns this after Create. If it stays null, pressing Put does nothing.
		/// </summary>
		public EventNotificationCenter.Callback onPutClick;
		public EventNotificationCenter.Callback onHelpClick;

		private UILabel coinLabel;
		private UILabel expLabel;

		public BoxTaskInfoItem (LSharpBehavior behavior) : base (behavior)
		{
			coinLabel = behavior.GetLabel ("CoinLabel");
			expLabel = behavior.GetLabel ("ExpLabel");
			EventDelegate.Add (behavior.GetBtn ("PutBtn").onClick, OnPutClick);
			EventDelegate.Add (behavior.GetBtn ("HelpBtn").onClick, OnHelpClick);
			UILabel label = behavior.GetLabel ("PutLabel");
			label.text = LanguageTool.GetText (LanguageAirShipKeys.airship_put_goods);
			UIHelper.SetYellowBtnLabel (label);
			label = behavior.GetLabel ("HelpLabel");
			label.text = LanguageTool.GetText (LanguageAirShipKeys.airship_ask_help);
			UIHelper.SetPurpleBtnLabel (label);
		}

		public static BoxTaskInfoItem Create (GameObject parent, int coin, int exp)
		{
			GameObject go = AssetBundleLoad.Instance.CreateGameObject (GUI_PATH);
			UIHelper.ResetTransform (go, parent, true);
			BoxTaskInfoItem item = go.GetLSharp<BoxTaskInfoItem> ();
			item.Refresh (coin, exp);			
			return item;
		}
		public void Refresh (int coin, int exp)
		{
			// Adding string.Empty turns the int into text, so 150 becomes "150".
			coinLabel.text = coin + string.Empty;
			expLabel.text = exp + string.Empty;
		}

		private void OnPutClick ()
		{
			if (onPutClick != null)
				onPutClick ();
		}
		private void OnHelpClick ()
		{
			if (onHelpClick != null)
				onHelpClick ();
		}
	}
}
