/*
 * Sends a keep-alive socket command while enabled. KeepHeartBeat starts a coroutine that counts up
 * in 5-second waits and sends command 20007 once the counter passes 55. Any send or reply resets
 * the counter to zero. StopHeartBeat or destruction ends the loop.
 */
using UnityEngine;
using System.Collections;

public class NetHeartBeatManager : MonoBehaviour
{
    private const int HeartRate = 55;
    private int HeartRateNow;
    private bool status;
    private Coroutine coroutine;

    private static NetHeartBeatManager mInstance;

    public static NetHeartBeatManager Instance
    {
        get { return mInstance; }
    }

    void Start()
    {
        if (mInstance != null)
        {
            Debug.LogError(string.Format("NetHeartBeatManager Constructor twice"));
        }

        mInstance = this;
    }

    public void KeepHeartBeat()
    {
        // Ignored while already running, so only one loop coroutine exists.
        if(status == false)
        {
            BJDebug.LogCR("Start HeartBeat. HeartRate : " + HeartRate);
            status = true;
            ResetHeartBeat(null);
            coroutine = StartCoroutine(HeartManage());
        }
    }

    public void ResetHeartBeat(JsonValue json)
    {
        HeartRateNow = 0;
    }

    public void SendHeartBeatNow()
    {
        SendHeartBeat();
        ResetHeartBeat(null);
    }

    public void StopHeartBeat()
    {
        status = false;
        ResetHeartBeat(null);
        if(coroutine != null)
            StopCoroutine(coroutine);
    }

    IEnumerator HeartManage()
    {
        while (status)
        {
            // The counter goes 0, 5, …, 55, 60, so after twelve 5-second waits (60 seconds) it
            // exceeds 55. A beat is then sent without waiting and the count restarts.
            if(HeartRateNow <= HeartRate)
            {
                HeartRateNow += 5;
                yield return new WaitForSeconds(5);
            }
            else
            {
                SendHeartBeatNow();
            }
        }
    }

    void SendHeartBeat()
    {
        // Non-blocking, and each reply resets the counter, so regular replies keep delaying the
        // next beat.
        SocketNetCommand command = new SocketNetCommand(20007, ResetHeartBeat, null);
        command.SetIsBlock(false);
        SocketManager.GetInstance().Send(command);
    }

    void OnDestroy()
    {
        mInstance = null;
        StopHeartBeat();
    }
}
