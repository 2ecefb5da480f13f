/*
 * Runs the registration panel. It validates account, password and repeated password, sends a
 * sign-up request, and on success stores the same credentials and account data that a login would.
 * When destroyed it always passes its state to SysLoginManager.UpdateState; that state is
 * LoginSelect unless a successful sign-up set LoginFinish. It is opened from
 * UserLoginController.OnRegister, which suppresses its own state hand-off.
 */
using UnityEngine;

[RequireComponent(typeof(UIComponent))]
public class UserRegisterController : MonoBehaviour
{
    public LanguageTitleTextPair titleText;
    public LanguageBasicTextPair[] registerText;

    public UIInput accountUIInput;
    public UIInput passwordUIInput;
    public UIInput rePasswordUIInput;

    private LoginState state = LoginState.LoginSelect;

    public static UserRegisterController Create()
    {
        GameObject go = AssetBundleLoad.Instance.CreateGameObject("TestRegisterPanel");

        UserRegisterController controller = go.GetComponent<UserRegisterController>();

        return controller;
    }

    void Awake()
    {
        titleText.Refresh();
        LanguageTool.Fit(registerText);
    }

    void OnDestroy()
    {
        // Unlike the login panel, this has no None state and no null check, so the login screen
        // instance must still exist when this panel is destroyed.
        SysLoginManager.GetInstance().UpdateState(state);
    }

    public void OnRegister()
    {
        if (string.IsNullOrEmpty(accountUIInput.value))
        {
            PromptAccountCannotEmpty();
            return;
        }

        if (string.IsNullOrEmpty(passwordUIInput.value))
        {
            PromptPasswordCannotEmpty();
            return;
        }

        // Compared only after both emptiness checks pass, so an empty repeat field with a filled
        // password counts as a mismatch.
        if (passwordUIInput.value != rePasswordUIInput.value)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageLoginFailKey.dialog_password_different.ToString()));
            return;
        }

        VelneViaSignUp(accountUIInput.value, passwordUIInput.value);
    }
    #region input text check

    private void PromptAccountCannotEmpty()
    {
        BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageLoginFailKey.dialog_sign_up_fail_14_notify.ToString()));
    }

    private void PromptPasswordCannotEmpty()
    {
        BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageLoginFailKey.dialog_sign_up_fail_16_notify.ToString()));
    }

    #endregion

    #region net command handler
    public void VelneViaSignUp(string account, string password)
    {
        // Nothing is sent if CheckPassword rejects the password.
        if (GalrotraLoginManager.CheckPassword(password, true))
        {
            // Unlike the login request, this command is also given the controller as its first
            // argument.
            SocketNetCommand command = new SocketNetCommand(this, (short)NetProtocol.ON_GALROTRA_EMAIL_SIGN_UP,
                    VelneViaSignUpSuccess,
                    VelneViaSignUpFail
                                                           );
            command.UnAddGID();
            command.AddField("account", account);
            command.AddField("password", password);
            command.AddField("accountType", (int)AccountType.normal);
            SocketManager.GetInstance().SendToLoad(command);
        }
    }

    private void VelneViaSignUpSuccess(JsonValue jsonData)
    {
        // Stored under the same keys that UserLoginController.Awake reads, so the login panel is
        // prefilled next time. The values come from the fields at response time.
        SessionManager.GetInstance().AddData("galrotraUser", accountUIInput.value);
        SessionManager.GetInstance().AddData("galrotraPassword", passwordUIInput.value);
        SessionManager.GetInstance().SetAccountType((int)AccountType.normal);
        SessionManager.GetInstance().SetLoginId(jsonData.Get("uid").GetString());
        SessionManager.GetInstance().SetLoginName(accountUIInput.value);
        SessionManager.GetInstance().SetUserAccount(jsonData);
        SessionManager.GetInstance().Save();

        LoginSuccessCallback();
    }

    private void VelneViaSignUpFail(JsonValue jsonData)
    {
        // Uses the same mapping as VelneViaLoginFailTip: 1060 to 1066 select sign_up_fail_1 to
        // sign_up_fail_7, so 1060 shows sign_up_fail_1. Other codes show nothing, and state stays
        // LoginSelect.
        int errorCode = jsonData.Get("sc").GetInt();
        if (errorCode == 1060)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageLoginFailKey.sign_up_fail_1 + string.Empty));
        }
        else if (errorCode == 1061)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageLoginFailKey.sign_up_fail_2 + string.Empty));
        }
        else if (errorCode == 1062)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageLoginFailKey.sign_up_fail_3 + string.Empty));
        }
        else if (errorCode == 1063)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageLoginFailKey.sign_up_fail_4 + string.Empty));
        }
        else if (errorCode == 1064)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageLoginFailKey.sign_up_fail_5 + string.Empty));
        }
        else if (errorCode == 1065)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageLoginFailKey.sign_up_fail_6 + string.Empty));
        }
        else if (errorCode == 1066)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageLoginFailKey.sign_up_fail_7 + string.Empty));
        }
        LoginFailCallback();
    }

    #endregion
    #region LoginCallback
    private void LoginSuccessCallback()
    {
        // Set before End, so OnDestroy advances to LoginFinish rather than back to LoginSelect.
        state = LoginState.LoginFinish;
        gameObject.GetComponent<UIComponent>().End();
    }
    private void LoginFailCallback()
    {

    }

    #endregion
}
