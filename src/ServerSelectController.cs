/*
 * A server selection panel. Awake records the panel and the current server and hides the login
 * info. Start sends two requests: the player's server ids (ON_THIRD_LOAD_ROLES) and the full
 * server list (ON_GET_SERVERS). The list reply stores notices and servers in the session and picks
 * a current server. Init then builds the "my servers" group, the recommended group and groups of
 * ten, and opens "my servers". "My servers" is built from userLoginList when Init runs, so it
 * holds only ids that arrived before the list reply. Choosing a row sets the session server and
 * ends the panel, and OnDestroy shows the login info again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(UIComponent))]
public class ServerSelectController : MonoBehaviour
{
    /// <summary>
    /// Set in every Awake, so group and row buttons talk to the most recently created panel.
    /// </summary>
    private static ServerSelectController mInstance;

    public LanguageBasicTextPair title;
    public UIGrid serverGroupGrid;
    public GameObject serverGroupPrefab;
    public UIGridEx serverItemGridEx;
    public AreaServerInfo currentServer;

    /// <summary>
    /// Filled by GetMyLoginServersSuccess and read only by GetLogServers during Init.
    /// </summary>
    List<int> userLoginList = new List<int>();
    /// <summary>
    /// The rows currently shown. OnInitializeServerItem reads it by grid index.
    /// </summary>
    List<AreaServerInfo> _itemDataList = new List<AreaServerInfo>();
    private const int NOTICE_TYPE = 99;

    public static ServerSelectController Instance
    {
        get { return mInstance; }
    }

    public static void Create()
    {
        AssetBundleLoad.Instance.CreateGameObject("ServerSelectPanel");
    }


    // Use this for initialization
    void Awake()
    {
        mInstance = this;
        title.Refresh();

        currentServer = SessionManager.GetInstance().GetCurrentServer();

        // 隐藏登陆信息
        SysLoginManager.GetInstance().ShowLoginInfo(false);
    }

    void Start()
    {
        GetMyLoginServers();
        GetServerList();
    }

    public void OnDestroy()
    {
        // 显示登陆信息
        SysLoginManager.GetInstance().ShowLoginInfo(true);
    }

    public void Init()
    {
        // The prefab is made active so its clones start active, then made inactive again once all
        // groups exist.
        serverGroupPrefab.SetActive(true);
        
        // My servers
        ServerGroupController c;
        // c keeps the "my servers" group so its click can be triggered at the end of Init.
        GameObject g = NGUITools.AddChild(serverGroupGrid.gameObject, serverGroupPrefab);
        c = g.GetComponent<ServerGroupController>();
        c.Set(LanguageManager.GetInstance().GetText("dialog_button_my_servers"), GetLogServers());
        g.name = "000";
        g.GetComponent<UIToggle>().Set(true);
        
        // Recomm Servers
        g = NGUITools.AddChild(serverGroupGrid.gameObject, serverGroupPrefab);
        g.GetComponent<ServerGroupController>().Set(LanguageManager.GetInstance().GetText("dialog_button_recom_servers"), GetRecomServers());
        g.name = "001";

        // Group servers
        List<AreaServerInfo> servers = SessionManager.GetInstance().GetServers();
        // Servers are split into chunks of ten. With 23 servers, i is 0, 10 and 20, giving ranges
        // of 10, 10 and 3 servers named Group_00, Group_10 and Group_20. The last caption still
        // receives 21 and 30.
        for (int i = 0; i < servers.Count; i += 10)
        {
            g = NGUITools.AddChild(serverGroupGrid.gameObject, serverGroupPrefab);
            g.GetComponent<ServerGroupController>().Set(
                string.Format(LanguageManager.GetInstance().GetText("dialog_button_server_group"), i + 1, i + 10),
                servers.GetRange(i, Mathf.Min(10, servers.Count - i))
                );
            g.name = string.Format("Group_{0}", i.ToString("D2"));
        }

        serverGroupPrefab.SetActive(false);
        serverGroupGrid.Reposition();
        
        // The row handler must be assigned before c.OnItemClick, because that click resizes the
        // grid and initializes the rows.
        serverItemGridEx.onInitializeItem = OnInitializeServerItem;
        c.OnItemClick();
    }

    private List<AreaServerInfo> GetLogServers()
    {
        List<AreaServerInfo> list1 = new List<AreaServerInfo>();
        
        // Ids with no matching server are skipped, and order follows the server's reply.
        foreach (int id in  userLoginList)
        {
            AreaServerInfo info = SessionManager.GetInstance().GetServer(id);
            if (info != null) {
                list1.Add (info);
            }
        }
        return list1;
    }

    private List<AreaServerInfo> GetRecomServers()
    {
        List<AreaServerInfo> servers = SessionManager.GetInstance().GetServers();
        return servers.FindAll(s => s.IsRecomServer());
    }

    public void RefreshServerList(List<AreaServerInfo> servers)
    {
        // The list is kept by reference, not copied, and the grid is resized to its count.
        _itemDataList = servers;
        serverItemGridEx.Resize(_itemDataList.Count, false, false);
    }


    void OnInitializeServerItem(GameObject obj, int index)
    {
        obj.GetComponent<ServerItemController>().Set(_itemDataList[index]);
    }

    public void SelectServer(AreaServerInfo serverInfo)
    {
        this.currentServer = serverInfo;

        // A null server only clears the field. The session and the panel are left as they are.
        if (currentServer != null)
        {
            SessionManager.GetInstance().SetCurrentServer(currentServer);
        
            SysLoginManager.GetInstance().RefreshServerName();
            // The current server is saved and the login screen's server name refreshed before the
            // panel's UIComponent is ended.
            GetComponent<UIComponent>().End();
        }
    }


    private void GetMyLoginServers()
    {
        // Only a success callback is given, and global handling is turned off.
        SocketNetCommand cmd = new SocketNetCommand((int)NetProtocol.ON_THIRD_LOAD_ROLES, new SystemDelegate.NetDelegate(GetMyLoginServersSuccess));
        cmd.UnAddGID();
        cmd.SetDoGlobalHandle(false);
        cmd.AddField("lang", LanguageManager.GetInstance().GetLanguage());
        cmd.AddField("versionCode", PlatformMetaData.Instance.versionCode);
        cmd.AddField("uid", SessionManager.GetInstance().GetLoginId());
        SocketManager.GetInstance().SendToLoad(cmd);

    }

    private void GetMyLoginServersSuccess(JsonValue jsonData)
    {
        JsonValue areaList = jsonData.Get("areaList");
        // A reply without areaList keeps the previous ids. A present list replaces them
        // completely.
        if (! areaList.IsNull()) {
            userLoginList.Clear();
            for (int i = 0; i < areaList.GetLength(); i++)
            {
                userLoginList.Add(areaList.Get(i).GetInt());
            }
        }
    }

    private void GetServerList()
    {
        SocketNetCommand command = new SocketNetCommand((int)NetProtocol.ON_GET_SERVERS, GetServerSuccess, GetServerFail);
        command.UnAddGID();

        command.AddField("areaId", SessionManager.GetInstance().GetLastAreaId());
        command.AddField("lang", LanguageManager.GetInstance().GetLanguage());
        command.AddField("versionCode", PlatformMetaData.Instance.versionCode);
        command.AddField("loginId", SessionManager.GetInstance().GetLoginId());
        SocketManager.GetInstance().SendToLoad(command);
    }

    private void GetServerSuccess(JsonValue jsonData)
    {
        // Server Notice
        if (!jsonData.Get("notices").IsNull()){
            JsonValue jv = jsonData.Get ("notices");
            for (int idx = 0; idx < jv.GetLength (); idx++) {
                // Only notices of type 99 are passed to the session.
                if(jv.Get(idx).Get ("type").GetInt() == NOTICE_TYPE)
                    SessionManager.GetInstance().SetNotice (jv.Get (idx));
            }
        }

        MobileSDK.GetFCMToken();
        
        SessionManager.GetInstance().SetServers(jsonData.Get("areaList"));

        // The last login server is preferred, then the first server. If neither exists the state
        // becomes ServerMaintain and Init never runs, so no groups are built.
        AreaServerInfo serverInfo = SessionManager.GetInstance().GetLastLoginServer();
        if (serverInfo == null){
            serverInfo = SessionManager.GetInstance().GetFirstServer();
        }

        if (serverInfo == null)
        {
            SysLoginManager.GetInstance().UpdateState(LoginState.ServerMaintain);
            return;
        }

        SessionManager.GetInstance().SetCurrentServer(serverInfo);
        SysLoginManager.GetInstance().RefreshServerName();

        // Init runs only after the session holds the server list and a current server.
        Init();
    }

    private void GetServerFail(JsonValue jsonData)
    {}
}
