/// <summary>
/// Skips the platform login and goes to LoginFinish only when already logged in through a
/// third-party SDK with server selection disabled; otherwise calls the platform Login.
/// </summary>
public class LoginStateAction : StateAction
{
    public override void OnEnter()
    {
        BJDebug.LogCG("[State] Login");

        BJDebug.LogCG("IsLogined ： " + GamePlatform.GetInstance().IsLogined());

        if (GamePlatform.GetInstance().IsLogined() && PlatformMetaData.Instance.IsThirdSdk && !PlatformMetaData.Instance.SelectServer)
        {
            SysLoginManager.GetInstance().UpdateState(LoginState.LoginFinish);
        }
        else
        {
            GamePlatform.GetInstance().Login();
        }
    }
}
