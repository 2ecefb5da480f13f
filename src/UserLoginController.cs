/*
 * Runs the account login panel. It prefills stored credentials, checks the inputs, sends either an
 * account login or a quick sign-up over the socket, and records the account in the session on
 * success. The panel's outcome is kept in state and handed to SysLoginManager.UpdateState when the
 * panel is destroyed. That outcome is LoginSelect if the panel closes without logging in,
 * LoginFinish after success or OnClose, and None when the panel is swapped for the register panel,
 * which then decides the next state.
 */
using UnityEngine;

[RequireComponent(typeof(UIComponent))]
public class UserLoginController : MonoBehaviour
{
    public UIInput accountUIInput;
    public UIInput passwordUIInput;

    public LanguageTitleTextPair titleText;
    public LanguageBasicTextPair[] basicTextPair;

    private string quickAccountName_;

    private LoginState state = LoginState.LoginSelect;

    public static UserLoginController Create()
    {
        GameObject go = AssetBundleLoad.Instance.CreateGameObject("UserLoginPanel");
        UserLoginController controller = go.GetComponent<UserLoginController>();
        return controller;
    }

    void Awake()
    {
        // Hides the login screen's info panel and logo while this panel is open.
        SysLoginManager.GetInstance().ShowLoginInfo(false);

        titleText.Refresh();
        LanguageTool.Fit(basicTextPair);
        // Prefills with the values stored under the same keys that VelneViaLoginSuccess and the
        // register panel write.
        accountUIInput.value = SessionManager.GetInstance().GetDataStr("galrotraUser");
        passwordUIInput.value = SessionManager.GetInstance().GetDataStr("galrotraPassword");
    }

    void OnDestroy()
    {
        // Skipped for None, and when the login screen has already cleared its instance during
        // teardown.
        if (state != LoginState.None && SysLoginManager.GetInstance() != null)
        {
            SysLoginManager.GetInstance().UpdateState(state);
        }
    }

    public void OnLogin()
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

        // With a third-party SDK and no server selection, the input is checked but no request is
        // sent.
        if (PlatformMetaData.Instance.IsThirdSdk && !PlatformMetaData.Instance.SelectServer)
        {
            BJDebug.LogCG("IsThirdSdk, do nothing");
        }
        else
        {
            VelneViaLogin(accountUIInput.value, passwordUIInput.value);
        }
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
    public void VelneViaLogin(string account, string password)
    {
        // Nothing is sent when CheckPassword rejects the password.
        if (GalrotraLoginManager.CheckPassword(password, true))
        {
            SocketNetCommand command = new SocketNetCommand((short)NetProtocol.ON_GALROTRA_EMAIL_LOGIN, VelneViaLoginSuccess, VelneViaLoginFail);
            command.UnAddGID();
            command.AddField("account", account);
            command.AddField("password", password);
            command.AddField("accountType", (int)AccountType.normal);
            SocketManager.GetInstance().SendToLoad(command);
        }
    }

    private void VelneViaLoginSuccess(JsonValue jsonData)
    {
        // Credentials are read from the input fields at response time, not from the arguments that
        // were sent. They are stored so the next Awake can prefill them.
        SessionManager.GetInstance().AddData("galrotraUser", accountUIInput.value);
        SessionManager.GetInstance().AddData("galrotraPassword", passwordUIInput.value);
        SessionManager.GetInstance().SetAccountType((int)AccountType.normal);
        SessionManager.GetInstance().SetLoginId(jsonData.Get("uid").GetString());
        SessionManager.GetInstance().SetLoginName(accountUIInput.value);
        SessionManager.GetInstance().SetGuideEndId(-999);

        SessionManager.GetInstance().SetUserAccount(jsonData);
        SessionManager.GetInstance().Save();

        LoginSuccessCallback();
    }

    public static void VelneViaLoginFailTip(JsonValue jsonData)
    {
        // Codes 1060 to 1066 map to sign_up_fail_N with N = code − 1059; for example, 1063 shows
        // sign_up_fail_4. Any other code shows no tip. Adding string.Empty turns the enum value
        // into its name for the text lookup.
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
    }

    private void VelneViaLoginFail(JsonValue jsonData)
    {
        // Quick sign-up failures are routed here as well, so they get the same tips.
        VelneViaLoginFailTip(jsonData);
        LoginFailCallback();
    }
    #endregion

    public void OnRegister()
    {
        // None keeps this panel's OnDestroy from changing state, so the register panel's own
        // OnDestroy decides what follows.
        state = LoginState.None;
        UserRegisterController.Create();
        gameObject.GetComponent<UIComponent>().EndWitoutAnim();
    }

    public void OnQuickLogin()
    {
        QuickPlayerBuilder builder = new QuickPlayerBuilder();

        quickAccountName_ = builder.GetTempName();

        // Quick login sends the sign-up protocol with a generated id and no password. Its failure
        // handler is shared with normal login.
        SocketNetCommand command = new SocketNetCommand((short)NetProtocol.ON_GALROTRA_EMAIL_SIGN_UP,
                                   QuickLoginSeccuss,
                                   VelneViaLoginFail);
        command.UnAddGID();
        command.AddField("account", builder.GetID());
        command.AddField("accountType", (int)AccountType.quick);
        command.AddField("channelVersion", string.Empty);
        SocketManager.GetInstance().SendToLoad(command);
    }

    public void OnClose()
    {
        // Closing is treated like success: state becomes LoginFinish, so OnDestroy advances the
        // login flow.
        LoginSuccessCallback();
    }

    private void QuickLoginSeccuss(JsonValue jsonData)
    {
        SessionManager.GetInstance().SetAccountType((int)AccountType.quick);
        SessionManager.GetInstance().SetLoginId(jsonData.Get("uid").GetString());
        // The uid is stored as both login id and login name.
        SessionManager.GetInstance().SetLoginName(jsonData.Get("uid").GetString());
        SessionManager.GetInstance().SetUserAccount(jsonData);
        SessionManager.GetInstance().Save();

        LoginSuccessCallback();
    }

    private void LoginSuccessCallback()
    {
        // Set before End, so that OnDestroy reports LoginFinish when the panel is destroyed.
        state = LoginState.LoginFinish;
        gameObject.GetComponent<UIComponent>().End();
    }
    private void LoginFailCallback()
    {

    }
}
