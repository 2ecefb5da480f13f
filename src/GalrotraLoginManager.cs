/// <summary>
/// A singleton that sends third-party account login and binding requests through SocketManager and
/// records the account details locally and in SessionManager. In the foreground login,
/// LoginGalrotraAccount stores the name and type and sends ON_THIRD_LOGIN. On success it saves the
/// returned uid and account data, closes the UI and moves the login state to LoginFinish; on
/// failure it shows a tip for known status codes and also moves to LoginFinish. Binding sends
/// ON_THIRD_ACCOUNT_BINDING for the current login id, and only its success callback copies the
/// pending account, name, type, user name and password into the session. The callbacks read
/// account_, accountType_ and loginName_ as set just before sending, so a second request sent
/// before the reply overwrites what the first reply will use.
/// </summary>
public class GalrotraLoginManager {

    // 帳戶類型 
    public const string ACCOUNT_USER = "galrotraUser";
    public const string ACCOUNT_PASSWORD = "galrotraPassword";

	private const int PASSWORD_MIN_LENGTH = 6;

	/// <summary>
	/// Created on the first GetInstance call, which also runs Init once; later calls return the
	/// same object.
	/// </summary>
	private static GalrotraLoginManager instance_ = null;
	private string userName_;
	private string password_;
	/// <summary>
	/// Starts as empty. loginName_ stays null until SetLoginName runs, and Init and Clear never
	/// reset it.
	/// </summary>
	private string account_ = string.Empty;
	private string loginName_;
	/// <summary>
	/// Read by LoginGalrotraAccountSuccess for the 105 check and by BindingGalrotraAccountSuccess
	/// when writing the session.
	/// </summary>
	private int accountType_ ;
	/// <summary>
	/// Set from outside through SetBindingAccount and cleared by both binding callbacks, so it
	/// stays true while a binding reply is pending.
	/// </summary>
	private bool isBinding_;

	public static GalrotraLoginManager GetInstance() 
	{
		if (instance_ == null){ 
			instance_ = new GalrotraLoginManager();
			instance_.Init();
		}
		return instance_;
	}

    public void Init()
    {
		isBinding_ = false;
		userName_ = string.Empty;
		password_ = string.Empty;
	}

    /// <summary>
    /// Resets only the binding flag and the user name and password. Account, login name and account
    /// type keep their values.
    /// </summary>
    public void Clear()
    {
		isBinding_ = false;
		userName_ = string.Empty;
		password_ = string.Empty;
    }

	public void Login()
	{
	}

	/// <summary>
	/// 使用帐号登录
	/// </summary>
	public void LoginGalrotraAccount(string account, string name,int type){
		SocketNetCommand command = new SocketNetCommand ((int)NetProtocol.ON_THIRD_LOGIN, new SystemDelegate.NetDelegate (LoginGalrotraAccountSuccess), new SystemDelegate.NetDelegate (LoginGalrotraAccountFail));
        command.UnAddGID();
		command.AddField ("account",account);
		command.AddField ("accountType",type);
		// In a login the name goes to the session right away and not into loginName_. Account and
		// type are kept here because the success callback checks the type.
		SessionManager.GetInstance ().SetLoginName (name);
		SessionManager.GetInstance ().SetAccountType (type);
		SetAccount (account);
		SetAccountType (type);
		SocketManager.GetInstance ().SendToLoad (command);
        
	}
	
	private void LoginGalrotraAccountSuccess (JsonValue jsonData){
        SessionManager.GetInstance().SetLoginId(jsonData.Get("uid").GetString());
		// For account type 105 the session login name is replaced with the uid from the reply,
		// overriding the name set before sending.
		if (GetAccountType() == 105){
			SessionManager.GetInstance ().SetLoginName (jsonData.Get("uid").GetString ());
		}
        SessionManager.GetInstance().SetUserAccount(jsonData);
        SessionManager.GetInstance().Save();

        // 清除 dialog
        UIManager.GetInstance().CloseAllUI(0);
		// State transform
		SysLoginManager.GetInstance ().UpdateState (LoginState.LoginFinish);
	}

	private void LoginGalrotraAccountFail(JsonValue jsonData){

		// Codes 1060 to 1066 each map to one tip, sign_up_fail_1 to sign_up_fail_7; for example sc
		// 1063 shows sign_up_fail_4. Any other code shows no tip.
		int sc = jsonData.Get("sc").GetInt();
		if (sc == 1060) {
			BasicWidgetFactory.GetInstance ().CreateWeakTip (LanguageManager.GetInstance ().GetText (LanguageLoginFailKey.sign_up_fail_1.ToString () + string.Empty));
		} else if (sc == 1061) {
			BasicWidgetFactory.GetInstance ().CreateWeakTip (LanguageManager.GetInstance ().GetText (LanguageLoginFailKey.sign_up_fail_2.ToString () + string.Empty));
		} else if (sc == 1062) {
			BasicWidgetFactory.GetInstance ().CreateWeakTip (LanguageManager.GetInstance ().GetText (LanguageLoginFailKey.sign_up_fail_3.ToString () + string.Empty));
		} else if (sc == 1063) {
			BasicWidgetFactory.GetInstance ().CreateWeakTip (LanguageManager.GetInstance ().GetText (LanguageLoginFailKey.sign_up_fail_4.ToString () + string.Empty));
		} else if (sc == 1064) {
			BasicWidgetFactory.GetInstance ().CreateWeakTip (LanguageManager.GetInstance ().GetText (LanguageLoginFailKey.sign_up_fail_5.ToString () + string.Empty));
		} else if (sc == 1065) {
			BasicWidgetFactory.GetInstance ().CreateWeakTip (LanguageManager.GetInstance ().GetText (LanguageLoginFailKey.sign_up_fail_6.ToString () + string.Empty));
		} else if (sc == 1066) {
			BasicWidgetFactory.GetInstance ().CreateWeakTip (LanguageManager.GetInstance ().GetText (LanguageLoginFailKey.sign_up_fail_7.ToString () + string.Empty));
		}
		// The login state advances to LoginFinish whether or not a tip was shown, the same state
		// the success path sets.
		SysLoginManager.GetInstance().UpdateState(LoginState.LoginFinish);
	}

	/// <summary>
	/// 綁定帐号
	/// </summary>
	public void BindingGalrotraAccount(string account, string name,int type){
        // Binding keeps name, type and account only in this object until the server confirms. The
        // success callback then copies them into the session.
        SetLoginName(name);
        SetAccountType(type);
		SetAccount (account);
		SocketNetCommand command = new SocketNetCommand ((int)NetProtocol.ON_THIRD_ACCOUNT_BINDING, new SystemDelegate.NetDelegate (BindingGalrotraAccountSuccess), new SystemDelegate.NetDelegate (BindingGalrotraAccountFail));
		command.AddField ("uid", SessionManager.GetInstance().GetLoginId());
		command.AddField ("account",account);
        // The request always carries account type 102. The type argument only reaches accountType_
        // and, after success, the session.
        command.AddField ("accountType", 102);
        command.AddField ("areaId", SessionManager.GetInstance ().GetCurrentServerId ());
       	SocketManager.GetInstance ().SendToLoad (command);
	}
	
	private void BindingGalrotraAccountSuccess (JsonValue jsonData){
		// The account, name, type and the stored user name and password (under ACCOUNT_USER and
		// ACCOUNT_PASSWORD) are all written first, then persisted by one Save call.
		SessionManager.GetInstance ().AddLoginAccount (GetAccount (), GetAccountType ());
		SessionManager.GetInstance ().SetLoginName (GetLoginName ());
		SessionManager.GetInstance ().SetAccountType (GetAccountType ());
		SessionManager.GetInstance ().AddData (ACCOUNT_USER, GetUserName ());
		SessionManager.GetInstance ().AddData (ACCOUNT_PASSWORD, GetPassword ());
		SessionManager.GetInstance ().Save ();
		BasicWidgetFactory.GetInstance().CreateWeakTip (LanguageManager.GetInstance ().GetText (LanguageLoginFailKey.dialog_account_binding_success_notify.ToString ()));
		isBinding_ = false;
	}
	
	private void BindingGalrotraAccountFail (JsonValue jsonData){
		int sc = jsonData.Get ("sc").GetInt ();
		// Only code 1050 shows a tip. Other failure codes just clear the binding flag.
		if (sc == 1050) {
			BasicWidgetFactory.GetInstance ().CreateWeakTip (LanguageManager.GetInstance ().GetText (LanguageLoginFailKey.dialog_login_id_had_existed_notify.ToString ()));
		}
        isBinding_ = false;
	}

	/// <summary>
	/// 后台自动登陆
	/// </summary>
	public void LoginGalrotraAccountAsync(string account, string name,int type){
		// No failure callback is registered. The request is also marked SetIsBlock(false) and
		// SetDoGlobalHandle(false).
		SocketNetCommand command = new SocketNetCommand ((int)NetProtocol.ON_THIRD_LOGIN, new SystemDelegate.NetDelegate (LoginGalrotraAccountAsyncSuccess),null);
        command.UnAddGID();
        command.SetIsBlock(false);
        command.SetDoGlobalHandle(false);
		command.AddField ("account",account);
		command.AddField ("accountType",type);
		SessionManager.GetInstance ().SetLoginName (name);
		SessionManager.GetInstance ().SetAccountType (type);
		SetAccount (account);
		SetAccountType (type);
		SocketManager.GetInstance ().SendToLoad (command);
	}
	
	/// <summary>
	/// Unlike the foreground success, this only stores the uid and account data. It does not touch
	/// the login name, the UI or the login state.
	/// </summary>
	private void LoginGalrotraAccountAsyncSuccess (JsonValue jsonData){
		SessionManager.GetInstance().SetLoginId(jsonData.Get("uid").GetString());
		SessionManager.GetInstance().SetUserAccount(jsonData);
		SessionManager.GetInstance().Save();
	}

	public void SetUserName(string val){
		userName_ = val;
	}

	public string GetUserName(){
		return userName_;
	}

	public void SetPassword(string val){
		password_ = val;
	}
	
	public string GetPassword(){
		return password_;
	}
	
	public void SetAccount(string val){
		account_ = val;
	}
	
	public string GetAccount(){
		return account_;
	}

	public void SetLoginName(string val){
        loginName_ = val;
	}
	
	public string GetLoginName(){
        return loginName_;
	}


	public void SetAccountType(int type){
		accountType_ = type;
	}

	public int GetAccountType(){
		return accountType_;
	}

	public void SetBindingAccount(bool val){
		isBinding_ = val;
	}
	
	public bool IsBindingAccount(){
		return isBinding_;
	}

	/// <summary>
	/// 驗證密碼(長度6)
	/// </summary>
	/// <param name="password">需檢查的密碼</param>
	/// <param name="tips">顯示提示</param>
	/// <returns>檢查是否通過</returns>
	public static bool CheckPassword(string password, bool tips = true)
	{
		// Only the length is checked. "12345" fails and "123456" passes. When tips is false a
		// short password fails without showing the weak tip.
		bool flag = password.Length >= PASSWORD_MIN_LENGTH;
		if (!flag && tips)
			BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText(LanguageBasicKey.dialog_input_password_notify + string.Empty));
		return flag;
	}
}
