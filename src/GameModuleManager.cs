/*
 * Base game module behaviour with virtual lifecycle hooks for subclasses. PreLoad initialises the
 * config file manager. LoadConfigs is a coroutine that initialises languages and broadcasts
 * Manager_Init, and Clear broadcasts Manager_Clear. On a load failure the private handler unloads
 * the module, shows a config error dialog, ends the loading panel and sends it AssignError.
 */
using UnityEngine;

public class GameModuleManager : MonoBehaviour {
    protected static GameModuleManager instance_ = null;

    private void Awake()
    {
        // Each Awake overwrites the shared instance, so GetInstance returns the module that woke
        // last.
        instance_ = this;

    }

    public static GameModuleManager GetInstance()
    {
        return instance_;
    }

    /// <summary>
    /// 初始化游戏数据，加载游戏配置数据，此方法应该尽量小
    /// </summary>
    public virtual void PreLoad()
    {
        Debug.Log("[GameModule] PreLoad");
        ConfigFileManager.GetInstance().ManagerInit();
    }

    /// <summary>
    /// 在卸载当前游戏模块前，反初始化部分游戏数据，此方法应该尽量小
    /// </summary>
    public virtual void PreUnLoad()
    {
        Debug.Log("[GameModule] PreUnLoad");

    }

    /// <summary>
    /// 销毁游戏模块
    /// </summary>
    public virtual void UnLoad()
    {
        Debug.Log("[GameModule] UnLoad");
    }

    /// <summary>
    /// 异步读取游戏配置
    /// </summary>
    public virtual System.Collections.IEnumerator LoadConfigs(SystemDelegate.FloatDelegate updateCallback)
    {       
        // Initialises languages and broadcasts Manager_Init once per frame until a progress
        // callback is present; with one, it reports 50 after the first pass and stops.
        while (true)
        {
            LanguageManager.GetInstance().Init();
            EventNotificationCenter.GetInstance().Broadcast("Manager_Init");
            yield return 1;

            if (updateCallback != null)
            {
                updateCallback(50);
                break;
            }
        }
        yield return 0;
    }

    public virtual void Clear()
    {
        EventNotificationCenter.GetInstance().Broadcast("Manager_Clear");
    }

    private void OnLoadFail(UIComponent loadingPanel)
    {
        PreUnLoad();
        UnLoad();
        BasicWidgetFactory.GetInstance().CreateInfoDlg(null, LanguageManager.GetInstance().GetText(LanguageErrorKey.dialog_config_data_error_notify.ToString()));
        loadingPanel.End();
        loadingPanel.gameObject.SendMessage("AssignError", SendMessageOptions.RequireReceiver);
    }

}
