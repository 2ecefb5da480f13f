/*
 * A group button in the server list. Set stores a caption and a server list, and a click passes
 * that same list object to ServerSelectController.RefreshServerList, which refills the server
 * grid.
 */
using System.Collections.Generic;

using UnityEngine;

public class ServerGroupController : MonoBehaviour
{
    public UILabel serverGroupNamelabel;
    
    private List<AreaServerInfo> mServerList;
    
    void Awake()
    {
        EventDelegate.Add(GetComponent<UIButton>().onClick, OnItemClick);
    }

    public void Set(string groupName, List<AreaServerInfo> serverList)
    {
        serverGroupNamelabel.text = groupName;
        mServerList = serverList;
    }

    public void OnItemClick()
    {
        ServerSelectController.Instance.RefreshServerList(mServerList);
    }
}
