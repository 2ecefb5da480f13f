/*
 * Builds the environment panel. The constructor fills the fixed titles and descriptions from
 * LanguageEnvKeys, caches the number labels and calls Refresh once, which reads the current values
 * from EnvManager.Instance. Create only instantiates the prefab named by GUI_PATH.
 */
using UnityEngine;

namespace Base {
    public class EnvPanelController : LMonoBehaviour {

        private UILabel envLabel;
        private UILabel developLabel;
        private UILabel productivityLabel;
        private UILabel nextProductivityLabel;
        private UIMixLabel upgradeLabel;

        private const string GUI_PATH = "EnvPanel";

        public EnvPanelController(LSharpBehavior behavior): base(behavior) {
            UILabel label = mBehavior.GetLabel("L_Title");
            label.text = LanguageEnvKeys.env_desc.GetText();
            UIHelper.SetDarkGreenLabel(label);
            // UnEscapeJavascriptString turns escape sequences in the localized description into
            // real characters before display.
            behavior.GetLabel("L_Label").text = JsonUtility.UnEscapeJavascriptString(LanguageEnvKeys.env_desc1.GetText());
            behavior.GetLabel("L_Env_Label").text = LanguageEnvKeys.env_value.GetText();

            label = mBehavior.GetLabel("R_Title");
            label.text = LanguageEnvKeys.develop_desc.GetText();
            UIHelper.SetDarkGreenLabel(label);
            behavior.GetLabel("R_Label").text = JsonUtility.UnEscapeJavascriptString(LanguageEnvKeys.develop_desc1.GetText());
            behavior.GetLabel("R_Dev_Label").text = LanguageEnvKeys.develop_value.GetText();
            productivityLabel = behavior.GetLabel("Productivity");

            upgradeLabel = behavior.GetCtrl("Env_Upgrade_MixLabel").GetComponent<UIMixLabel>();
            nextProductivityLabel = behavior.GetLabel("NextProductivity");

            envLabel = behavior.GetLabel("L_Env_Num");
            developLabel = behavior.GetLabel("R_Dev_Num");
            Refresh();
        }

        public static void Create()
        {
            AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        }

        /// <summary>
        /// Requires EnvManager.Instance to be set. Nothing here subscribes to changes, so the
        /// numbers are fixed when the panel opens.
        /// </summary>
        private void Refresh() {
            envLabel.text = EnvManager.Instance.EnvResult+ string.Empty;
            developLabel.text = EnvManager.Instance.Develop + string.Empty;
            string color1 =  ColorUtil.ColorToString(ColorType.Brown);
            string color2 =  ColorUtil.ColorToString(ColorType.DarkRed);
            // Productivity is a factor shown as a rounded percentage, so 1.25 becomes 125%. The
            // two colors are passed as the first format arguments.
            productivityLabel.text = string.Format(LanguageEnvKeys.env_productivity.GetText(), color1, color2, Mathf.RoundToInt(EnvManager.Instance.Productivity*100f) + "%");


            int value = EnvManager.Instance.GetNextEnv();
            // int.MaxValue is EnvManager's marker for no better tier. In that case the upgrade
            // label is hidden and nextProductivityLabel keeps its prefab text.
            if (value != int.MaxValue) {
                string productivity = Mathf.RoundToInt(EnvManager.Instance.GetNextProductivity() * 100f) + "%";

                upgradeLabel.Text = string.Format(LanguageEnvKeys.env_upgrade_env.GetText(), color1, color2, value);
                nextProductivityLabel.text = string.Format(LanguageEnvKeys.env_upgrade_product.GetText(), color1, color2, productivity);
            } else {
                upgradeLabel.gameObject.SetActive(false);
            }
        }
    }
}
