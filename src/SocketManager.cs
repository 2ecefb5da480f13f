/*
 * Sends socket commands one at a time and routes their status codes to shared handlers. Send
 * passes codes from 20000 up to SocketDelayManager; other commands get a loading mask when
 * blocking, common fields from FilterCommand, and a place in a queue whose head is the only
 * command in flight. Update removes the head once its response has set isDone, drops its mask and
 * sends the next. SendWithoutFilter turns a command into a NetRequest for the blocking or
 * asynchronous executor. The class also keeps global status handlers, per-command signatures and a
 * server day.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SocketManager : MonoBehaviour
{
    /// <summary>
    /// Code 0 marks a batched command; SocketNetCommand.GetSignContent wraps it in the same
    /// envelope as game-server codes.
    /// </summary>
    public const short ZIP_SIGN_COMMAND = 0;
    public const int ASSIST_COLLECT_COIN = 100;

    //20000以后的为联盟协议，独自走逻辑服
    public const short PROTOCAL_FOR_GAMESERVER = 20000;

	private static SocketManager instance_;

    /// <summary>
    /// Default target for requests whose command does not assign its own host.
    /// </summary>
    private string ipAddress_;

    private int port_;

    //用于测试
    public int sc;
    public bool isFakeSc = false;
    public int channel;

    protected NetStatusHandler globalHandler_ = new NetStatusHandler();

    /// <summary>
    /// Signature per command code, stored from status-1003 replies by SocketNetCommand.OnDataNew
    /// and read back by UseSign; emptied by Clear.
    /// </summary>
    protected Dictionary<short, string> signBucket_ = new Dictionary<short, string>();

    /// <summary>
    /// Server day as set by SetDay; -1 means no day is known yet.
    /// </summary>
    private int day_ = -1;

    private bool isConfigRequest_ = false;

    private bool isStatusHandlerInited_ = false;

    /// <summary>
    /// The head of the queue is the command currently in flight; the rest wait for it to finish.
    /// </summary>
    private Queue<SocketNetCommand> commands = new Queue<SocketNetCommand>();

    /// <summary>
    /// Status codes that end the session; SocketNetCommand.Response also consults it to log these
    /// codes.
    /// </summary>
    public Dictionary<int, LanguageErrorKey> globalHandlerList = new Dictionary<int, LanguageErrorKey>();

	void Awake()
	{
		if (instance_)
			Debug.LogError("Constructor twice!!!");

		instance_ = this;

        EventNotificationCenter.GetInstance().AddListener("Manager_Clear", ClearCommands);
	}

	void Start()
	{
		instance_.Init();
	}


	void Update()
	{

		// The head stays until its response has set isDone, which a -2000 network-error reply does
		// not do, so retries keep the queue waiting.
		if (commands.Count == 0 || !commands.Peek().isDone)
		{
			return;
		}

        SocketNetCommand cc = commands.Dequeue();
		if (cc.IsBlock())
		{
			LoadingMaskLayerController.LoadingMaskReduce();
		}
        // Sending the next command only after the previous one finished keeps one request in
        // flight.
        if (commands.Count > 0)
		{
			SendWithoutFilter(commands.Peek());
		}
	}

	public static SocketManager GetInstance()
	{
		return instance_;
	}

	public void InitConfig()
	{
		// Measures Init and logs the elapsed seconds in debug mode.
		DateTime start = new DateTime(DateTime.Now.Ticks);
		Init();
		DateTime stop = new DateTime(DateTime.Now.Ticks);

		TimeSpan time = stop.Subtract(start).Duration();
		string str = time.TotalSeconds.ToString();
		if (PlatformMetaData.Instance.isDebugMode)
		{
			Debug.Log(GetType().Name + " : " + str);
		}
	}

	public void SetIPAddress(string ipAddress, int port)
	{
		ipAddress_ = ipAddress;
		port_ = port;
	}

	public void SendWithoutFilter(SocketNetCommand command)
	{
		// Clears isDone so Update waits for this attempt's reply; SendAgain also comes through
		// here on a retry.
		command.isDone = false;
		NetRequest request = new NetRequest();

		request.Code = command.GetCommandCode();

		isConfigRequest_ = command.IsConfigRequest();

		//大于0表示请求
		if (request.Code >= 0)
		{
			request.Body = command.GetSignContent();
			request.SetRequestZip(true);
			request.SetResponseZip(true);
		}
		else
		{
			request.Body = command.GetContent();
			request.SetRequestZip(false);
			request.SetResponseZip(false);
		}

		request.SetDevelop(PlatformMetaData.Instance.isDebugMode);

		// A host set on the command, as by SendToLoad, overrides the default address.
		if (command.IsAssignHost())
		{
			request.IP = command.GetHost();
			request.Port = command.GetPort();
		}
		else
		{
			request.IP = ipAddress_;
			request.Port = port_;
		}
        // Blocking commands go to ExecutionManager with BlockCallableHandler, the rest to
        // AsyncExecutionManager with SimpleCallableHandler.
        if (command.IsBlock())
        {
            ExecutionManager.GetInstance().SubmitAndManage(new NetCallable(request), new BlockCallableHandler(command));
        }
        else
        {
            BJDebug.LogCG("+++++++++++++++++++++++++++++++++++++++++ No block CMD:" + command.GetCommandCode());
            AsyncExecutionManager.GetInstance().SubmitAndManage(new NetCallable(request), new SimpleCallableHandler(command));
        }
	}

    public void SendToLoad(SocketNetCommand command)
    {
        // Turns off time sync from the reply and points the command at PlatformMetaData's slbHost
        // and slbPort.
        command.UnSyncTime();
        command.SetHost(PlatformMetaData.Instance.slbHost);
        command.SetPort(PlatformMetaData.Instance.slbPort);
        Send(command);
    }

    public void Send(SocketNetCommand command)
    {
        // These codes skip the queue and the mask entirely.
        if (command.GetCommandCode() >= PROTOCAL_FOR_GAMESERVER)
        {
            SocketDelayManager.Instance.SendDelay(command);
            return;
        }
        if (command.IsBlock())
        {
            // Each mask added here is taken back in Update when the command leaves the queue, or
            // in ClearCommands.
            LoadingMaskLayerController.LoadingMaskAdd();
        }
        command.isDone = false;
        
        FilterCommand(command);

        commands.Enqueue(command);

        // A count of one means the queue was empty and nothing is in flight; otherwise the command
        // waits for Update.
        if (commands.Count == 1)
        {
            SendWithoutFilter(commands.Peek());
        }
        // Dequeues the head straight away if its reply has already arrived.
        Update();
    }


    public bool SendDelayCheck(SocketNetCommand command)
    {
        if (command.GetCommandCode() < SocketManager.PROTOCAL_FOR_GAMESERVER)
            return false;

        // True only for game-server codes whose delay flag was set with SetSendDelay.
        return command.IsSendDelay();
    }


    //拼接GID等公用字段
    public void FilterCommand(SocketNetCommand command)
    {
        if (command.IsAddGID())
        {
            command.AddField("gpId", PlayerInfo.GetInstance().GetGpId());
        }
        
        if (command.IsAddMac())
        {
            command.AddField("mac", SessionManager.GetInstance().GetMacAddr());
        }
        
        
        if (command.IsAddToken())
        {
            command.AddField("token", PlayerInfo.GetInstance().GetToken());
        }
        
        //加入opId
        string opId = PlatformUtility.GenerateGUID();
        command.AddField("opId", opId);
        command.AddField("p", GamePlatform.GetInstance().GetStoreValue());
        command.AddField("lang", LanguageManager.GetInstance().GetLanguage());
    }

    public bool GlobalHandle(JsonValue json)
    {
        // Runs the registered handler for the top-level sc and reports whether one existed.
        int sc = json.Get("sc").GetInt();
        int command = json.Get("command").GetInt();

        NetStatusItemHandler handler_ = globalHandler_.GetItemHandler(sc);
        if (handler_ != null)
        {
            handler_.Execute(json);
            return true;
        }
        return false;
    }

    public bool MustGlobalHandle(JsonValue json,SocketNetCommand cmd)
    {
		int sc;
		// A batched reply carries its status in the first rsp entry; otherwise the top-level sc is
		// used.
		if(json.Get("rsp").GetLength() != 0)
		{
			sc = json.Get("rsp").Get(0).Get("sc").GetInt();
		}
		else
		{
			sc = json.Get("sc").GetInt();
		}

        // Only codes -5 to -1 and -9 are forced here: -3 qualifies, 1000 does not.
        if ((sc >= -5 && sc <= -1) || sc == -9)
        {
            NetStatusItemHandler handler_ = globalHandler_.GetItemHandler(sc);
            if (handler_ != null)
            {
                // While the login manager exists, the handler's text is shown in a dialog whose
                // confirm resends the command, instead of running the handler's callbacks.
                if (SysLoginManager.GetInstance() != null)
                {
                    SysLoginManager.GetInstance().HideLogoForDialog();
                    BasicWidgetFactory.GetInstance().CreateInfoDlg(new UIEventListener.VoidDelegate(cmd.SendAgain), handler_.info_);
                }
                else
                {
                    handler_.Execute(json);
                }
                
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The global status handlers are registered only on the first call per instance; later calls
    /// skip that step.
    /// </summary>
    public void Init()
	{
		ExecutionManager.GetInstance().Init();

        InitGlobalStatusHandler();
	}

    private void ClearCommands()
    {
        // A blocking command dropped here takes back the mask its Send added.
        foreach (SocketNetCommand cc in commands)
        {
            if (cc.IsBlock())
            {
                LoadingMaskLayerController.LoadingMaskReduce();
            }
        }
        commands.Clear();
    }

	public void Clear()
	{
        // Drops cached signatures and resets the executor; OnEnterBackground calls this, and
        // OnRecoveryFromBackground only reinitializes the executor.
        signBucket_.Clear();

        ExecutionManager.GetInstance().Clear();
	}

    public void OnEnterBackground()
    {
        Clear();
    }

    public void OnRecoveryFromBackground()
    {
        ExecutionManager.GetInstance().Init();
    }

    public string GetSign(short command)
    {
        string sign;
        // Unknown codes give an empty string.
        signBucket_.TryGetValue(command, out sign);
        if (sign == null)
        {
            sign = string.Empty;
        }
        return sign;
    }

    public void AddSign(short command, string sign)
    {
        signBucket_[command] = sign;
    }

    public void SetDay(int day)
    {
        day_ = day;
    }

    public bool IsRequireSyncDayData(int day)
    {
        // True only when a day is known and differs: day_ 3 with day 4 gives true, and day_ -1
        // always gives false.
        if (day_ == -1)
        {
            return false;
        }

        if (day_ == day)
        {
            return false;
        }
        return true;
    }

    private void InitGlobalStatusHandler()
    {
        if (isStatusHandlerInited_)
        {
            return;
        }
        isStatusHandlerInited_ = true;
        // Each of these codes shows its localized text, then logs out and stops the heartbeat.
        // Dictionary.Add would throw on a repeated key, which the guard above prevents.
        globalHandlerList.Add(-2, LanguageErrorKey.net_param_error);
        globalHandlerList.Add(-3, LanguageErrorKey.login_in_other_place);
        globalHandlerList.Add(-4, LanguageErrorKey.force_relogin);
        globalHandlerList.Add(-5, LanguageErrorKey.dialog_server_maintain);
        globalHandlerList.Add(-9, LanguageErrorKey.account_lock);
        foreach (KeyValuePair<int, LanguageErrorKey> pair in globalHandlerList)
        {
            globalHandler_.AddItemHandler(new NetStatusItemHandler(pair.Key, GetLocalText(pair.Value.ToString()), Logout, StopHeartBeat));
        }

        //游戏数据错误
        globalHandler_.AddItemHandler(new NetStatusItemHandler(-1, GetLocalText(LanguageErrorKey.net_unknow_error.ToString()), ServerBreak, StopHeartBeat));
        
        //计算签名出错
        globalHandler_.AddItemHandler(new NetStatusItemHandler(-8, GetLocalText(LanguageErrorKey.command_sign_error.ToString()),null,null));

        //元宝不足
        globalHandler_.AddItemHandler(new NetStatusItemHandler(1000, GetLocalText(LanguageErrorKey.no_enough_money.ToString()), null, null));

        //金币不足
        globalHandler_.AddItemHandler(new NetStatusItemHandler(1001, GetLocalText(LanguageErrorKey.no_enough_coin.ToString()), null, null));

        //经验不足
        globalHandler_.AddItemHandler(new NetStatusItemHandler(1002, GetLocalText(LanguageErrorKey.no_enough_exp.ToString()), null, null));


        //背包位置不足
        globalHandler_.AddItemHandler(new NetStatusItemHandler(1004, GetLocalText(LanguageErrorKey.not_enough_bag_num.ToString()), null, null));
        
		//玩家基础数据不同步
		globalHandler_.AddItemHandler(new NetStatusItemHandler(1047, GetLocalText(LanguageErrorKey.player_basic_data_isnt_sync.ToString()), SyncBasicData, null));

		//名称检查已有该名称玩家
        globalHandler_.AddItemHandler(new NetStatusItemHandler(1101, GetLocalText(LanguageErrorKey.player_name_had_exist.ToString()), null, null));

        // These three take their text straight from LanguageTool by enum rather than through
        // GetLocalText; 1203 also logs out and stops the heartbeat.
        globalHandler_.AddItemHandler(new NetStatusItemHandler(1203, LanguageTool.GetText(LanguageErrorKey.build_invalid), Logout, StopHeartBeat));
		globalHandler_.AddItemHandler(new NetStatusItemHandler(1211, LanguageTool.GetText(LanguageErrorKey.not_enough_queue), null, null));
		globalHandler_.AddItemHandler(new NetStatusItemHandler(1220, LanguageTool.GetText(LanguageErrorKey.produce_time_limit), null, null));
	}

    private void SyncBasicData(JsonValue json)
    {
        // Status 1047 triggers a resync of basic player data through GlobalConfig.
        GlobalConfig.Instance.SyncBasicData(GlobalConfig.Instance.SyncBasicOver, null);
    }

    private void Logout(JsonValue json)
    {
        if (SysLoginManager.GetInstance() != null)
        {
            // Restores the logo hidden for a dialog before logging out.
            SysLoginManager.GetInstance().RevertHideLogoForDialog();
        }
        HTSceneManager.GetInstance().Logout();
    }

    private void StopHeartBeat(JsonValue json)
    {
        NetHeartBeatManager.Instance.StopHeartBeat();
    }

	public void BacktoNormalLogin(JsonValue json)
	{
		
	}

    private string GetLocalText(string text)
    {
        string str = LanguageManager.GetInstance().GetText(text);
        return str;
    }

    private void ServerBreak(JsonValue json)
    {
        // Only in debug mode: shows a dialog whose confirm logs out; otherwise nothing happens
        // here.
        if (PlatformMetaData.Instance.isDebugMode)
        {
            if (SysLoginManager.GetInstance() != null)
            {
                SysLoginManager.GetInstance().HideLogoForDialog();
            }
            BasicWidgetFactory.GetInstance().CreateInfoDlg((GameObject gameObject) =>
            {
                Logout(json);
            }, LanguageManager.GetInstance().GetText(LanguageErrorKey.dialog_server_unusual.ToString()));
        }
    }

    public void SyncDayData(int day)
    {
        if (IsRequireSyncDayData(day))
        {
            if (PlayerInfo.GetInstance().GetGpId() == null || PlayerInfo.GetInstance().GetGpId() == string.Empty)
            {
                return;
            }
        }
    }


    public string GetIPAddress()
    {
        return ipAddress_;
    }

    public int GetPort()
    {
        return port_;
    }

    //用于客追查错
    public int GetFakeSc()
    {
        // When isFakeSc is set, SocketNetCommand writes this value into the sc of every response
        // it receives.
        return sc;
    }

    //用于客追查错
    public bool IsUseFakeSc()
    {
        return isFakeSc;
    }
}
