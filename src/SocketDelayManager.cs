/*
 * Batches socket commands: SendDelay queues a command, and Push drains the whole queue into one
 * command with code 0 whose fields are the array of each queued command's root content, then hands
 * it to SocketManager. A self-restarting coroutine calls Push every timeDelay seconds, SendDelay
 * calls it at once by default, and the "Manager_Clear" event empties the queue. DelayJsonCheck
 * checks each entry of a batched reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SocketDelayManager : MonoBehaviour
{
    private Coroutine cor;
    private Queue<SocketNetCommand> cq = new Queue<SocketNetCommand>();
    private Dictionary<string, string> opidDict = new Dictionary<string, string>();

    private float timeDelay = 8f;
    private float countDelay = 50f;

    public static SocketDelayManager Instance { get; private set; }

    void Awake()
    {
        if (Instance)
            Debug.LogError("Constructor twice!!!");
        Instance = this;
        cq.Clear();
        cor = StartCoroutine(Send());
        EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);

    }
    void Clear()
    {
        cq.Clear();
    }
    /// <summary>
    /// Starts a fresh timer coroutine before flushing, so Push keeps running about every eight
    /// seconds for the life of this component.
    /// </summary>
    IEnumerator Send()
    {
        yield return new WaitForSeconds(timeDelay);
        StopCoroutine(cor);
        cor = StartCoroutine(Send());
        Push();
    }
    public void Push()
    {
        if (cq.Count == 0)
            return;
        JsonValue cj = JsonValue.Object();
        JsonValue rj = JsonValue.Array();
        string cmds = string.Empty;
        SocketNetCommand cmd = null;
        while (cq.Count > 0)
        {
            cmd = cq.Dequeue();
            BJDebug.LogCG("Dequeue  : " + cmd.GetCommandCode());
            rj.Add(cmd.GetRootContent());
            cmds += cmd.GetCommandCode() + " ";
        }
        // Callbacks and blocking come from the last dequeued command: if its code has no entry in
        // ServerManager's handler table, the batch reports through that command's own success and
        // fail callbacks and keeps its block flag; otherwise the local Success and Fail only log,
        // and the batch is non-blocking.
        bool isBlock = IsSendBlock(cmd);
        SystemDelegate.NetDelegate success = isBlock ? cmd.successFunc : (x) => { Success(x); };
        SystemDelegate.NetDelegate fail = isBlock ? cmd.GetDefaultFailFun() : (x) => { Fail(x); };
        // Code 0 is below the game-server threshold, so SocketManager.Send queues this batch
        // normally instead of routing it back here.
        SocketNetCommand cc = new SocketNetCommand(0, success, fail);
        cc.SetField(rj);
        bool isyBlock = isBlock ? cmd.IsBlock() : isBlock;
        cc.SetIsBlock(isyBlock);
        cmd = null;
        SocketManager.GetInstance().Send(cc);

    }


    public void SendDelay(SocketNetCommand cmd, bool SendImmediately = true)
    {

        BJDebug.LogCG("Add Delay : " + cmd.GetCommandCode());
        cq.Enqueue(cmd);
        BJDebug.LogCG("Add To Queue : " + cmd.GetCommandCode());
        // Keeps gpId and token out of this command's added fields.
        cmd.UnAddGID();
        if (SendImmediately)
            Push();

        ServerManager.Instance.Send(cmd);


    }

    public static bool DelayJsonCheck(JsonValue json, bool ignoreLast)
    {
        JsonValue rj = json.Get("rsp");
        int length = rj.GetLength();
        // With ignoreLast, rsp entries 0 to length-2 are checked, so for three entries only the
        // first two; the first nonzero sc shows an exit dialog and returns false.
        if (ignoreLast)
            length--;
        for (int i = 0; i < length; i++)
        {
            JsonValue j = rj.Get(i);
            int sc = j.Get("sc").GetInt();
            if (sc != 0)
            {
                string key = LanguageTool.GetText("delay_msg_error");
                BasicWidgetFactory.GetInstance().CreateExitDlg(key);
                return false;
            }
        }
        return true;

    }
    void Success(JsonValue json)
    {
        BJDebug.LogCG("------Send Delay Success: " + JsonUtility.ToString(json));
        DelayJsonCheck(json, false);
    }
    void Fail(JsonValue json)
    {
        BJDebug.LogCG("------Send Delay Fail" + JsonUtility.ToString(json));
    }

    public bool IsSendBlock(SocketNetCommand netCmd)
    {
        if (netCmd == null)
            return false;
        if (ServerManager.Instance == null || ServerManager.Instance.handlerDict.ContainsKey(netCmd.GetCommandCode()))
            return false;
        return true;
    }
}
