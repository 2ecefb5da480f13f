/*
 * Opens a panel that marks a building as locked. It shows the building's lock sprite and a
 * localized line built from the building's name and its required open level, and Create
 * instantiates and fills the panel in one step.
 */
using UnityEngine;
using BJFramework;
using Base;
namespace Base
{
	public class BuildLockPanelController : LMonoBehaviour
	{
		private const string GUI_PATH = "BuildLockPanel";
		private UISprite buildSpr;
		private UILabel buildLabel;
		public BuildLockPanelController (LSharpBehavior behavior) : base (behavior)
		{
			buildSpr = behavior.GetSprite ("Info_Lock");
			buildLabel = behavior.GetLabel ("Info_Label");
		}
		public static void Create (Building build)
		{
			AssetBundleLoad.Instance.CreateGameObject (GUI_PATH).GetLSharp<BuildLockPanelController> ().Refresh (build);
		}
		private void Refresh (Building build)
		{
			buildSpr.spriteName = GlobalFormat.BuildingLock (build.config.Id);
			buildLabel.text = LanguageTool.GetText ("build_level_unlock", build.config.Name, build.config.OpenLevel);
		}
	}
}
