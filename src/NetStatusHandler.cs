/*
 * Dispatches server responses by status code. Response checks the payload, uses the last "rsp"
 * entry when there is one, notifies the tutorial and MessageManager, and then runs the item
 * handler registered for "sc". An item handler either shows an info dialog and runs its callback
 * once the dialog closes, or runs the callback at once. The response JSON is held until that
 * finish.
 */
using UnityEngine;
using System.Collections.Generic;
using static SystemDelegate;

public class NetStatusHandler
{
    /// <summary>
    /// One handler per status code; AddItemHandler replaces any handler already set for the same
    /// code.
    /// </summary>
    private Dictionary<int, NetStatusItemHandler> handlers_ = new Dictionary<int, NetStatusItemHandler>();

    public NetStatusHandler()
    {

    }

    public void AddItemHandler(NetStatusItemHandler itemHandler)
    {
        handlers_[itemHandler.GetStatusCode()] = itemHandler;
    }

    public bool Response(JsonValue jsonData)
    {
        int rspLength = jsonData.Get(NetStatus.RSP).GetLength();
        JsonValue statusJson = jsonData;
        //多结果判断处理
        if (!SocketDelayManager.DelayJsonCheck(jsonData, true))
        {
            return false;
        }
        if (rspLength != 0)
        { 
            // Uses the last entry: with three entries in "rsp", index 2 supplies both "sc" and
            // "command".
            statusJson = rspLength >= 1 ? jsonData.Get(NetStatus.RSP).Get(rspLength - 1) : jsonData.Get(NetStatus.RSP);
        }

        int statusCode = statusJson.Get(NetStatus.ON_STATUS_CODE).GetInt();
        int responseCode = statusJson.Get("command").GetInt();

        // During the tutorial, a response whose command matches the awaited protocol broadcasts
        // "guide_send_event".
        if(GuideController.Instance.isGuide && GuideController.Instance.NetProtocolNow != -1)
        {
            if (GuideController.Instance.NetProtocolNow == responseCode)
                EventNotificationCenter.GetInstance().Broadcast("guide_send_event");
        }
        
        // Push messages are forwarded even when no handler exists for the status code.
        if (MessageManager.Instance != null)
            MessageManager.Instance.OnMessage(jsonData.Get(NetStatus.MSG));
        if (handlers_.ContainsKey(statusCode))
        {
            NetStatusItemHandler itemHandler = handlers_[statusCode];
     
            // The handler gets only the last "rsp" entry when ServerManager has no handler for
            // this command; otherwise it gets the whole JSON.
            if (rspLength != 0 && ServerManager.Instance != null && !ServerManager.Instance.handlerDict.ContainsKey((short)responseCode))
            {
                itemHandler.Execute( jsonData.Get(NetStatus.RSP).Get(rspLength - 1));
            }
            else
            {
        	itemHandler.Execute(jsonData);
            }
            return true;
        }
     
        return false;
    }
    
    public NetStatusItemHandler GetItemHandler(int statusCode)
    {
        NetStatusItemHandler itemhandler = null;
        if (handlers_.TryGetValue(statusCode, out itemhandler))
        {
            return itemhandler;
        }

        return null;
    }
}

public class NetStatusItemHandler
{
    private int statusCode_;
    public string info_;
    private bool isInfo_;
    private NetDelegate fun_;
    private NetDelegate preFun;
    private JsonValue json_;
    private bool isError_;

    public NetStatusItemHandler(int statusCode, string info, NetDelegate fun,NetDelegate prefun = null) : this(statusCode, true, info, fun, prefun)
    {

    }

    /// <summary>
    /// With isInfo false no dialog is shown and fun runs directly from Execute.
    /// </summary>
    public NetStatusItemHandler(int statusCode, bool isInfo, string info, NetDelegate fun, NetDelegate prefun = null)
    {
        statusCode_ = statusCode;
        info_ = info;
        fun_ = fun;
        preFun = prefun;
        isInfo_ = isInfo;
    }

    public int GetStatusCode()
    {
        return statusCode_;
    }

    /// <summary>
    /// preFun runs before the dialog with the same JSON; fun waits until the dialog finishes, and
    /// the logo is hidden for the dialog and restored afterward.
    /// </summary>
    public void Execute(JsonValue json)
    {
        // Kept for defaultFinish; a second Execute before the dialog closes overwrites it.
        json_ = json;

        if (isInfo_)
        {
            if(SysLoginManager.GetInstance() != null)
            {
                SysLoginManager.GetInstance().HideLogoForDialog();
            }
            if (preFun != null)
            {
                preFun(json);
            }
            BasicWidgetFactory.GetInstance().CreateInfoDlg(OnInfoFinish, info_);
        }
        else
        {
            defaultFinish();
        }
    }

    void OnInfoFinish(GameObject obj)
    {
        defaultFinish();
        if(SysLoginManager.GetInstance() != null)
        {
            SysLoginManager.GetInstance().RevertHideLogoForDialog();
        }
    }

    private void defaultFinish()
    {
        if (fun_ != null)
        {
            fun_(json_);
        }
        // Cleared so the handler does not keep the last response.
        json_ = null;
    }
}
