/*
 * Connectivity check. Half a second after Start, it sends one socket command to the configured
 * host and port with fixed areaId, lang and versionCode fields, then logs success or failure.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 测试连通性的类,从这里开始执行测试
/// </summary>
public class TestConnect : MonoBehaviour
{
    public string host = "192.168.2.15";
    public int port = 2234;

    private void Start()
    {
        StartCoroutine(DelaySend());
    }

    /// <summary>
    /// Virtual so a subclass can replace the delayed request.
    /// </summary>
    protected virtual IEnumerator DelaySend()
    {
        yield return new WaitForSeconds(0.5f);
        SocketNetCommand loadCommand = new SocketNetCommand(this, 300,
            GetServerSuccess, GetServerFail);
        loadCommand.SetIsBlock(false);
        loadCommand.SetDoGlobalHandle(false);
        loadCommand.SetHost(host);
        loadCommand.SetPort(port);
        loadCommand.UnAddGID();
        loadCommand.AddField("areaId", 0);
        loadCommand.AddField("lang", "zh");
        loadCommand.AddField("versionCode", "1");
        SocketManager.GetInstance().Send(loadCommand);
    }

    void GetServerSuccess(JsonValue json)
    {
        Debug.Log("success ");
    }

    void GetServerFail(JsonValue json)
    {
        Debug.Log("fail ");
    }

}
