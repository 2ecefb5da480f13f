/*
 * One row in the server grid. Set shows the server name on both the normal and the selected label,
 * along with its status text. Its toggle is turned on only when the row's server is the session's
 * current server. A click sends the server to ServerSelectController.SelectServer.
 */
using UnityEngine;

public class ServerItemController : MonoBehaviour
{
    public UILabel serverNormalNamelabel;
    public UILabel serverSelectNameLabel;
	public UILabel serverStatusLabel;

    private AreaServerInfo mServer;

    void Awake()
    {
        EventDelegate.Add(GetComponent<UIButton>().onClick, OnItemClick);
    }

    public void Set(AreaServerInfo server)
    {
        mServer = server;
        serverNormalNamelabel.text = mServer.Name;
        serverSelectNameLabel.text = mServer.Name;
        serverStatusLabel.text = server.GetStatusText();

        if (mServer == SessionManager.GetInstance().GetCurrentServer())
        {
            GetComponent<UIToggle>().Set(true);
        }
        else {
            GetComponent<UIToggle>().Set(false);
        }
    }


    void OnItemClick()
    {
        ServerSelectController.Instance.SelectServer(mServer);
    }
}
