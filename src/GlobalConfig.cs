using UnityEngine;

/// <summary>
/// Scene-wide switches (visit and edit mode, HUD ready), the screen margins the HUD covers, and the
/// way back to the player's own island.
/// </summary>
public class GlobalConfig
{
    public static readonly GlobalConfig Instance = new GlobalConfig();

    public static bool isVisitModel = false;
    public static bool isUIFinish = false;
    public static bool isEditorModel = false;

    /// <summary>
    /// x: left margin, y: right margin (pixels) covered by the HUD; z, w unused.
    /// </summary>
    public static Vector4 ScreenClip = Vector4.zero;

    /// <summary>
    /// How far a model rises while it is being moved in edit mode.
    /// </summary>
    public static Vector3 EditorPosition = new Vector3(0f, 0.5f, 0f);

    /// <summary>
    /// Leaves visit mode, reloads the player's own data and then the main scene.
    /// </summary>
    public void LoadMainScene()
    {
        isVisitModel = false;
        SyncBasicData(SyncBasicOver, null);
    }

    /// <summary>
    /// Logs the player in again (20002) and hands the fresh profile to every manager, as the first
    /// log-in does; then onOver, or onFail when the server refuses.
    /// </summary>
    public void SyncBasicData(SystemDelegate.VoidDelegate onOver, SystemDelegate.VoidDelegate onFail)
    {
        SocketNetCommand command = new SocketNetCommand(20002, delegate(JsonValue json)
        {
            PlayerInfo.GetInstance().SetToken(json.Get("token").GetString());
            EventNotificationCenter.GetInstance().Broadcast("player_info_clear");
            EventNotificationCenter.GetInstance().Broadcast<JsonValue>("fetch_player_info", json.Get("gameProfile"));
            if (onOver != null)
            {
                onOver();
            }
        }, delegate(JsonValue json)
        {
            if (onFail != null)
            {
                onFail();
            }
        });
        command.UnAddGID();
        command.AddField("accountType", GamePlatform.GetInstance().GetAccountType());
        command.AddField("loginId", SessionManager.GetInstance().GetLoginId());
        command.AddField("areaId", SessionManager.GetInstance().GetCurrentServerId());
        command.AddField("isUpdateMac", 1);
        command.AddField("lang", LanguageManager.GetInstance().GetLanguage());
        SocketManager.GetInstance().Send(command);
    }

    public void SyncBasicOver()
    {
        MainScene mainScene = new MainScene();
        mainScene.Init();
        HTSceneManager.GetInstance().LoadScene(mainScene);
    }
}
