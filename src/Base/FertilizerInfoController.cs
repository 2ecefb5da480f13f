/*
 * Fills the panel's title with the name of item 100012 and its body and button with localized
 * text; Create only instantiates the prefab and keeps no reference to it.
 */
using UnityEngine;

namespace Base
{
	public class FertilizerInfoController : LMonoBehaviour
	{
		private const string GUI_PATH = "FertilizerInfoPanel";
		
		public FertilizerInfoController(LSharpBehavior behavior)
			: base(behavior) {
			behavior.GetLabel("C_Title").text = GlobalFormat.KnapsackItemName(100012);
			behavior.GetLabel("C_Text").text = LanguageTool.GetText("fertilizer_info");
			behavior.GetLabel("C_Btn_Label").text = LanguageTool.GetText("exp_reward_confirm");
		}
		
		public static void Create() {
			AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
		}
	}
}
