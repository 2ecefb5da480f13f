/*
 * Shows a profile-creation panel where the player types or randomizes a name and submits it to the
 * server. The constructor fills the labels, opens a UI layer and wires the random-name and confirm
 * buttons. OnProfileCreated checks the input locally and sends a socket command, whose reply
 * arrives in OnSuccess or OnCreatedFail. The confirm button is disabled while a request is pending
 * and re-enabled only on failure. errName carries the last name the server rejected from one
 * failure to the next submit.
 */
using UnityEngine;
using System.Text.RegularExpressions;

namespace Base
{
    public class ProfileCreateController : LMonoBehaviour
    {
        private const string GUI_PATH = "TestProfileCreatePanel";
        public const int LAYER_DEPTH = 698;

        private UIButton ConfirmBtn;
        private UIInput nameUIInput;
        /// <summary>
        /// Last name the server rejected. Its starting empty value never matches, because empty
        /// input is refused before the comparison.
        /// </summary>
        private string errName = string.Empty;

        public ProfileCreateController(LSharpBehavior behavior) : base(behavior)
        {
            if (SysLoginManager.GetInstance() != null)
            {
                SysLoginManager.GetInstance().userAccountLabel.gameObject.SetActive(false);
            }

            mBehavior.GetLabel("Title").text = LanguageTool.GetText(LanguageTitleKey.dialog_account_profile_create_title);
            mBehavior.GetLabel("Name").text = LanguageTool.GetText(LanguageCreateKeys.create_randomname);
            UILabel confirmLable = mBehavior.GetLabel("Confirm_Label");
            confirmLable.text = LanguageTool.GetText(LanguageCreateKeys.create_create_role);
            UIHelper.SetYellowBtnLabel(confirmLable);
            nameUIInput = mBehavior.GetUIInput("BG_Name");
            
            UIManager.GetInstance().CreateLayerByDepth(transform, LAYER_DEPTH);
            ConfirmBtn = mBehavior.GetBtn("ConfirmBtn");
            EventDelegate.Add(mBehavior.GetBtn("RandomBtn").onClick, OnClickRandomName);
            EventDelegate.Add(ConfirmBtn.onClick, OnProfileCreated);
            
        }

        public static void Create()
        {
            AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
        }

        void OnClickRandomName()
        {
            nameUIInput.value = LanguageManager.GetInstance().GetRandomName();
        }

        void OnProfileCreated()
        {
            if (string.IsNullOrEmpty(nameUIInput.value))
            {
                PromptNameCannotEmpty();
                return;
            }

            // Refuses to resend a name the server already rejected, without another round trip.
            if (errName.Equals(nameUIInput.value)) {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("name_valid"));
                return;
            }

            if (!IsValid(nameUIInput.value))
            {
                BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("name_valid"));
                return;
            }

            // Each character outside \x00-\xff becomes two asterisks, so it counts double against
            // the limit of 12. Six such characters give length 12 and pass; "ab" plus six give 14
            // and are refused.
            Regex reg = new Regex("[^\x00-\xff]");
            string r = reg.Replace(nameUIInput.value, "**");
            if (r.Length > 12)
            {
                BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("name_overlenth"));
                return;
            }

            // Disabled until the reply arrives, so repeated clicks cannot send duplicate requests.
            // OnCreatedFail re-enables it; OnSuccess closes the panel instead.
            ConfirmBtn.enabled = false;
            SocketNetCommand cmd = new SocketNetCommand(20012, this.OnSuccess, this.OnCreatedFail);
            // isGuide is sent as 1 while a guide is running, otherwise 0.
            int guideIndex = GuideController.Instance.IsGuiding() ? 1 : 0;
            cmd.AddField("isGuide", guideIndex);
            cmd.AddField("gpId", PlayerInfo.GetInstance().GetGpId());
            cmd.AddField("name", GetEscapeName(nameUIInput.value));
            SocketManager.GetInstance().Send(cmd);
        }

        void PromptNameCannotEmpty()
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageCreateKeys.create_randomname.ToString()));
        }

        public void OnSuccess(JsonValue json)
        {
            // Stores the same escaped form that was sent with the request.
            PlayerInfo.GetInstance().SetName(GetEscapeName(nameUIInput.value));
            if (GuideController.Instance.IsGuiding())
            {
                GuideManager.Instance.SendGuideEnd(true);
            }
            
            EndFrame();
        }

        public void OnCreatedFail(JsonValue json)
        {
            ConfirmBtn.enabled = true;
            // Only status codes 1020, 1022 and 1021 show a tip. Any other sc value re-enables the
            // button without a message.
            if (json.Get("sc").GetInt() == 1020)
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("player_name_exsits"));
            }
            else if (json.Get("sc").GetInt() == 1022)
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("name_overlenth"));
            }
            else if (json.Get("sc").GetInt() == 1021)
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("name_valid"));
            }
            // Remembered so that the next submit of this exact name is refused locally at the
            // errName check.
            errName = nameUIInput.value;
        }

        string GetEscapeName(string name)
        {
            return BJUtility.EscapeSpecialString(name);
        }

        public void EndFrame()
        {
            gameObject.GetComponent<UIComponent>().End();
        }

        /// <summary>
        /// if name valid
        /// </summary>
        public bool IsValid(string name)
        {
            return Regex.IsMatch(name, "^[a-zA-Z0-9\u4e00-\u9fa5]+$");
        }
    }
}
