/*
 * A network command whose fields travel through SocketManager and whose reply is dispatched by
 * status code. Init maps status 0 to the success callback and -2000 to a network-error retry, and
 * UseSign adds 1003. Response parses the reply, syncs server time, lets SocketManager's forced and
 * global handlers claim it, then runs this command's handlers and the fail callback, and finally
 * syncs the day and forwards chat data. GetSignContent builds the signed request once and caches
 * it in remainContent so retries resend the same body.
 */
using UnityEngine;
using System;

public class SocketNetCommand : NetCommand
{
	private bool isSign_ = false;
    /// <summary>
    /// Starts true, so Init always registers the blocking network-error handler; SetIsBlock
    /// registers the other one.
    /// </summary>
    protected bool isBlock_ = true;
    /// <summary>
    /// Read by SocketManager.SendDelayCheck.
    /// </summary>
    private bool mIsSendDelay = false;
    protected bool isDoGlobalHandle_ = true;
    protected bool isCloseConnection_ = true;

	private bool isAddGID_ = true;
	private bool isAddMac_ = true;
	private bool isAddToken_ = true;

	private bool isSyncTime_ = true;
	private bool isSyncDayData_ = true;

    protected NetStatusHandler statusHandler_ = new NetStatusHandler();

    public SystemDelegate.NetDelegate defaultFailFunc_;
    public SystemDelegate.NetDelegate successFunc;

    /// <summary>
    /// Last network-error reply, kept for SendCancle.
    /// </summary>
    protected JsonValue errorJson_;

    protected bool isAssignHost_ = false;
    protected string host_;
    protected int port_;

    /// <summary>
    /// A destroyed or invalid command still broadcasts its reply but runs no callbacks.
    /// </summary>
    protected bool isDestroy_;
    /// <summary>
    /// True only for the MonoBehaviour constructor; IsInvalid then reports true once mono_ compares
    /// equal to null, which Unity also does for destroyed objects.
    /// </summary>
    protected bool isPageRequest_ = false;

    protected UnityEngine.MonoBehaviour mono_;
    /// <summary>
    /// Cached request body from GetSignContent; a non-empty value is returned as is on later sends.
    /// </summary>
    public string remainContent = string.Empty;
    protected bool isConfigRequest_ = false;
    //协议调用类提供
    public bool isDone = false;


    //**********************************
    //发生网络错误后是否重发
    private bool tryWhenNetError = true;
    /// <summary>
    /// Automatic resends so far; reset when the retry dialog is shown.
    /// </summary>
    private int tryTimes = 0;
    /// <summary>
    /// Default limit of automatic resends after a network error, changeable with TryMoreTime.
    /// </summary>
    private int tryTimesWhenNetError = 3;



    public SocketNetCommand(MonoBehaviour mono, short code, SystemDelegate.NetDelegate successFun, SystemDelegate.NetDelegate errorFun = null)
    {
        Init(mono, code, successFun, errorFun, true);
    }

	public SocketNetCommand(short code, SystemDelegate.NetDelegate successFun, SystemDelegate.NetDelegate errorFun = null)
    {
        Init(null, code, successFun, errorFun, false);
    }

    private void Init(MonoBehaviour mono, short code, SystemDelegate.NetDelegate successFun, SystemDelegate.NetDelegate defaultFailFunc, bool isPageRequest)
    {
        mono_ = mono;
        code_ = code;
        isPageRequest_ = isPageRequest;

        // Status 0 is the success reply and goes to the success callback.
        NetStatusItemHandler handler = new NetStatusItemHandler(0, false, null, successFun, null);
        statusHandler_.AddItemHandler(handler);

        successFunc = successFun;
        defaultFailFunc_ = defaultFailFunc;

        if(isBlock_)
            AddItemHandler(-2000, OnNetError);
        else
            AddItemHandler(-2000, OnNetErrorWithNoBlock);

        isAddGID_ = true;
        isAddMac_ = true;
        isAddToken_ = true;
    }

    private bool IsInvalid()
    {
        return isPageRequest_ && mono_ == null;
    }


    //用于客追查错
    private void FakeSc(JsonValue jsonData)
    {
        if (SocketManager.GetInstance().IsUseFakeSc())
        {
            jsonData.Add("sc", SocketManager.GetInstance().GetFakeSc());
        }
    }

    public override void Response(string recvStr)
    {
        JsonValue jsonData = JsonUtility.ToObject(recvStr);

        int statusCode = jsonData.Get("sc").GetInt();

        // A -2000 network error leaves isDone false so SocketManager keeps this command at the
        // queue head while it retries.
        if (statusCode != -2000)
        {
            isDone = true;
        }
        //客追修改sc
        FakeSc(jsonData);

        // Any reply resets the heartbeat.
        if (NetHeartBeatManager.Instance != null)
        {
            NetHeartBeatManager.Instance.ResetHeartBeat(null);
        }
        // Listeners get the reply before the destroy and validity check below.
        EventNotificationCenter.GetInstance().Broadcast<JsonValue>("RESPONSE_EVENT", jsonData);
        if (IsDestroy() || IsInvalid())
        {
            UnityEngine.Debug.Log("[SocketNetCommand] Invalid SocketNetCommand");
            return;
        }
        // Server time, time zone and weekday are copied into GameManager when present; SendToLoad
        // turns this off.
        if(isSyncTime_)
        {
            if (!jsonData.Get("tc").IsNull())
            {
                long time = jsonData.Get("tc").GetLong();
                GameManager.GetInstance().SetCurrentTime(time);
            }
            if (!jsonData.Get("timeZone").IsNull())
            {
                int timeZone = jsonData.Get("timeZone").GetInt();
                GameManager.GetInstance().SetTimeZone(timeZone);
            }
            if (!jsonData.Get("dayOfWeek").IsNull())
            {
                int weekDay = jsonData.Get("dayOfWeek").GetInt();
                GameManager.GetInstance().SetWeekDay(weekDay);
            }
        }
		
		// Forced codes stop all further handling, including the fail callback.
		if(SocketManager.GetInstance().MustGlobalHandle(jsonData,this))
		{
			return;
		}
		
        // Any other code with a global handler also reaches the fail callback, then stops.
        if (isDoGlobalHandle_ && SocketManager.GetInstance().GlobalHandle(jsonData))
        {
            if (defaultFailFunc_ != null)
            {
                defaultFailFunc_(jsonData);
            }
            return;
        }

        bool isSuccess = statusHandler_.Response(jsonData);

        if (!isSuccess && defaultFailFunc_ != null)
        {
            // For batched replies the error details come from the last rsp entry.
            int listLength = jsonData.Get("rsp").GetLength();
            JsonValue errorJson = jsonData;
            if (listLength != 0)
            {
                errorJson = jsonData.Get("rsp").Get(listLength - 1);
            }

            int errorCommand = errorJson.Get("command").GetInt();
            if (defaultFailFunc_ != null)
            {
                if (listLength != 0 && ServerManager.Instance)
                {
                    // The fail callback gets just that rsp entry when ServerManager has no handler
                    // for the failing command, else the whole reply; with two rsp entries whose
                    // last command is unregistered, it gets rsp entry 1.
                    if (!ServerManager.Instance.handlerDict.ContainsKey((short)errorCommand))//这条协议处理逻辑没有加入注册表,现在通过rsp带过来的command进行本协议侧的错误处理;
                        defaultFailFunc_(jsonData.Get("rsp").Get(listLength - 1));
                    else
                        defaultFailFunc_(jsonData);
                }
                else
                {
                    defaultFailFunc_(jsonData);
                }
            }
        }

        if (isSyncDayData_)
        {
            if (!jsonData.Get("d").IsNull())
            {
                SocketManager.GetInstance().SyncDayData(jsonData.Get("d").GetInt());
            }
        }


        if (!jsonData.Get("chat").IsNull())
        {
            EventNotificationCenter.GetInstance().Broadcast<JsonValue>("fetch_chat_info", jsonData);
        }


        // Only logs; codes in SocketManager's session-ending list and -2000 are reported as
        // timeouts.
        if (SocketManager.GetInstance().globalHandlerList.ContainsKey(statusCode) || statusCode == -2000)
        {
            BJDebug.LogCG("--------SocketNetCommand Server Time out--------" + statusCode);
        }
    }


	public void UnAddGID()
	{
		isAddGID_ = false;
		// Dropping gpId also drops the token.
		UnAddToken();
	}

	public bool IsAddGID()
	{
		return isAddGID_;
	}
	public void UnAddMac()
	{
		isAddMac_ = false;
	}
	public void UnSyncTime()
	{
		
				isSyncTime_ = false;
	}


	public bool IsAddMac()
	{
		return isAddMac_;
	}

	public void UnAddToken()
	{
		isAddToken_ = false;
	}

	public bool IsAddToken()
	{
		return false;
	}

    public void UseSign()
    {
        isSign_ = true;
        // Must be called before sending, since the cached signature becomes a field; a 1003 reply
        // then stores the server's new signature.
        AddField("sign", SocketManager.GetInstance().GetSign(GetCommandCode()));
        AddItemHandler(1003, OnDataNew);
    }

    public void OnDataNew(JsonValue jsonData)
    {
        // Stores the new signature only when UseSign was called and the reply carries one, then
        // reports the reply as a failure.
        if (isSign_ && !jsonData.Get("sign").IsNull())
        {
            SocketManager.GetInstance().AddSign(GetCommandCode(), jsonData.Get("sign").GetString());
        }
        if (defaultFailFunc_ != null)
        {
            defaultFailFunc_(jsonData);
        }
    }

    public void SetHandler(NetStatusHandler statusHandler)
    {
        statusHandler_ = statusHandler;
    }

    public NetStatusHandler GetHandler()
    {
        return statusHandler_;
    }

    private void AddItemHandler(int statusCode, SystemDelegate.NetDelegate fun)
    {
        NetStatusItemHandler handler = new NetStatusItemHandler(statusCode, false, string.Empty, fun, null);
        statusHandler_.AddItemHandler(handler);
    }

    //向服务器请请求
    public string GetContent()
    {
        return JsonUtility.ToString(fieldMap_);
    }

    public string GetSignContent()
    {
        if (!string.IsNullOrEmpty(remainContent))
        {
            //前次请求未成功时,沿用已组好的请求包;
            return remainContent;
        }
        JsonValue json = JsonValue.Object();
        // Game-server codes and the batch code 0 get an envelope with mac, gpId when known,
        // platform value, versionCode and language, plus a root array and a fresh opId.
        if (code_ >= SocketManager.PROTOCAL_FOR_GAMESERVER || code_ == SocketManager.ZIP_SIGN_COMMAND)
        {
            json.Add("mac", SessionManager.GetInstance().GetMacAddr());
            if (PlayerInfo.GetInstance() != null && !string.IsNullOrEmpty(PlayerInfo.GetInstance().GetGpId()))
            {
                json.Add("gpId", PlayerInfo.GetInstance().GetGpId());
            }
            json.Add("p", GamePlatform.GetInstance().GetStoreValue());
            json.Add("versionCode", PlatformMetaData.Instance.versionCode);
            json.Add("lang", LanguageManager.GetInstance().GetLanguage());
            // An array is used as root directly; a single object gets command and opId fields and
            // becomes the only root element.
            if (fieldMap_.IsArray())
            {
                // The sign is the MD5 of the serialized root followed by "&" and SeekletManager's
                // crypt sign.
                json.Add("sign", Md5Sum.Encode(JsonUtility.ToString(fieldMap_) + "&" + SeekletManager.GetInstance().GetCryptSign()));
                json.Add("root", fieldMap_);
            }
            else
            {
                JsonValue root = JsonValue.Array();
                AddField("command", code_);
                AddField("opId", PlatformUtility.GenerateGUID());
                root.Add(fieldMap_);
                json.Add("root", root);
                json.Add("sign", Md5Sum.Encode(JsonUtility.ToString(root) + "&" + SeekletManager.GetInstance().GetCryptSign()));
            }
            json.Add("opId", PlatformUtility.GenerateGUID());
        }
        else
        {
            // Other codes send a flat body: a sign over the field map, the command code and the
            // fields as root.
            json.Add("sign", Md5Sum.Encode(JsonUtility.ToString(fieldMap_) + "&" + SeekletManager.GetInstance().GetCryptSign()));
            json.Add("command", code_);
            json.Add("root", fieldMap_);
        }

        // Because of this cache, fields added after the first call do not reach the server unless
        // remainContent is cleared.
        remainContent = JsonUtility.ToString(json);
        return remainContent;
    }

    public JsonValue GetRootContent()
    {
        // Used for batch entries: adds command and, unless UnAddGID was called, gpId; code 0 is
        // left untouched.
        if (code_ != 0)
        {
            fieldMap_.Add("command", code_);
            if (isAddGID_)
            {
                fieldMap_.Add("gpId", PlayerInfo.GetInstance().GetGpId());
            }
        }

        return fieldMap_;
    }

    public bool IsBlock()
    {
        return isBlock_;
    }

    public void SetIsBlock(bool isBlock)
    {
        isBlock_ = isBlock;

        // Registers the -2000 handler that matches the new flag.
        if(isBlock_)
            AddItemHandler(-2000, OnNetError);
        else
            AddItemHandler(-2000, OnNetErrorWithNoBlock);
    }

    public void SetDoGlobalHandle(bool doGlobalHandle)
    {
        isDoGlobalHandle_ = doGlobalHandle;
    }

    public void SetIsCloseConnection(bool isCloseConnection)
    {
        isCloseConnection_ = isCloseConnection;
    }

    public bool IsCloseConnection()
    {
        return isCloseConnection_;
    }

    public void SetHost(string host)
    {
        host_ = host;
        isAssignHost_ = true;
    }

    public void SetPort(int port)
    {
        port_ = port;
    }

    public string GetHost()
    {
        return host_;
    }

    public int GetPort()
    {
        return port_;
    }

    public bool IsAssignHost()
    {
        return isAssignHost_;
    }

    public bool IsSendDelay()
    {
        return mIsSendDelay;
    }

    public void SetSendDelay(bool delay)
    {
        mIsSendDelay = delay;
    }

    public void SetDestroy(bool val)
    {
        isDestroy_ = val;
    }

    public bool IsDestroy()
    {
        return isDestroy_;
    }

    public void SetIsSyncDayData(bool isSyncDayData)
    {
        isSyncDayData_ = isSyncDayData;
    }


    public void SetIsConfigRequest(bool val)
    {
        isConfigRequest_ = val;
    }

    public bool IsConfigRequest()
    {
        return isConfigRequest_;
    }

    /// <summary>
    /// 发生网络错误后发重发
    /// </summary>
    /// <param name="count">协议重发次数</param>
    public void TryMoreTime(int count = -1)
    {
        tryWhenNetError = true;
        if (count != -1)
            tryTimesWhenNetError = count;
    }

    public bool IsTryWhenNetError()
    {
        return tryWhenNetError;
    }
    public bool IsTryTimeOver()
    {
        // With the default limit of 3, tryTimes 3 is over and 2 is not.
        return tryTimes >= tryTimesWhenNetError;
    }
    private void OnNetError(JsonValue json)
    {
        errorJson_ = json;
        // Config requests resend without counting, so they never reach the dialog.
        if (IsConfigRequest())
        {
            SendAgain(null);
        }
        else if (tryWhenNetError && !IsTryTimeOver())
        {
            BJDebug.LogCR("[SocketNetCommand Net Error - Block]: try " + tryTimes);
            tryTimes++;
            SendAgain(null);
        }
        else
        {
            // After the limit, a dialog shows the reply's errorMsg text; confirming resends, and
            // the counter starts again from zero.
            if (SysLoginManager.GetInstance() != null)
            {
                SysLoginManager.GetInstance().HideLogoForDialog();
            }
            tryTimes = 0;
            BasicWidgetFactory.GetInstance().CreateInfoDlg(SendAgain, LanguageManager.GetInstance().GetText(json.Get("errorMsg").GetString()));
        }
    }

    public void SendAgain(UnityEngine.GameObject go)
    {
        if (SysLoginManager.GetInstance() != null)
        {
            SysLoginManager.GetInstance().RevertHideLogoForDialog();
        }
        BJDebug.LogCR("SendAgain Delay " + code_);
        // Goes straight to SendWithoutFilter, skipping FilterCommand and the queue; the cached
        // body is resent unchanged.
        SocketManager.GetInstance().SendWithoutFilter(this);
    }

    public SystemDelegate.NetDelegate GetDefaultFailFun()
    {
        return defaultFailFunc_;
    }

    private void SendCancle()
    {
        if (defaultFailFunc_ != null)
        {
            defaultFailFunc_(errorJson_);
        }
    }

    private void OnNetErrorWithNoBlock(JsonValue json)
    {
        // Same retry rule as OnNetError, without the config-request case.
        if (tryWhenNetError && !IsTryTimeOver())
        {
            BJDebug.LogCR("[SocketNetCommand Net Error - OnNetErrorWithNoBlock]: try " + tryTimes);
            tryTimes++;
            SendAgain(null);
        }
        else
        {
            if (SysLoginManager.GetInstance() != null)
            {
                SysLoginManager.GetInstance().HideLogoForDialog();
            }
            tryTimes = 0;
            BasicWidgetFactory.GetInstance().CreateInfoDlg(SendAgain, LanguageManager.GetInstance().GetText(json.Get("errorMsg").GetString()));
        }
    }

    private static int GetStatusCode(JsonValue jsonData)
    {
        return jsonData.Get("sc").GetInt();
    }
}
