/*
 * Keeps the map's grid of nodes, keyed by x and z cell coordinates and loaded from a JSON config
 * one frame after Awake. It answers lookups by tap gesture or position, tests whether a building
 * footprint fits on free cells, and tags or frees the cells a user occupies. A tap first forwards
 * a release to the multi-touch target, then raises OnItemTapEvent with the tapped node. Two
 * coroutines sweep a camera over the map and raycast: one generates node records and saves them as
 * JSON, the other reassigns each loaded node's FieldId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapNodeManager : MonoBehaviour
{
    /// <summary>
    /// LoadConfig reads this name, while Save writes under this name with an underscore appended.
    /// </summary>
    public const string CONFIG_MAP_NODE_PATH = "MapNodeConfig";

    /// <summary>
    /// OnTap raises this with the tapped node; while it is null, OnTap skips the node lookup
    /// entirely.
    /// </summary>
    public SystemDelegate.MapNodeItemDelegate OnItemTapEvent;

    public SystemDelegate.VoidBoolIntDelegate IsUnlock;

    /// <summary>
    /// Assigned in Awake, so the last manager to awake is the one Instance returns.
    /// </summary>
    private static MapNodeManager mInstance;

    /// <summary>
    /// Keyed by the node's x and z cell coordinates. The footprint loops step by 1 from a given
    /// position, so they only find keys when that position lines up with the stored coordinates.
    /// </summary>
    private Dictionary<Vector2, MapNodeItem> mNodeDic = new Dictionary<Vector2, MapNodeItem>();

    /// <summary>
    /// Collects the footprint cells for which SetBeUsed found no node.
    /// </summary>
    private List<Vector2> missList = new List<Vector2>();

    public Camera TempNodeCamera;

    public SimObject TempNode;

    /// <summary>
    /// Records built by DrawNodeItem as (x, z, group id, field id), which Save serialises.
    /// </summary>
    public List<Vector4> nodeTempList = new List<Vector4>();

    /// <summary>
    /// Field id of the latest raycast in DrawNodeItem: a short collider name, "0" for a "build"
    /// hit, or "-1".
    /// </summary>
    private string fieldId = "0";

    public static MapNodeManager Instance
    {
        get {
            return mInstance;
        }
    }

    void Awake()
    {
        mInstance = this;
        mNodeDic.Clear();
        StartCoroutine(LoadConfig());
    }

    IEnumerator LoadConfig()
    {
        // Defers reading the config by one frame after Awake.
        yield return 0;

        JsonValue rootJson = BJUtility.LoadJsonConfig(CONFIG_MAP_NODE_PATH);
        int len = rootJson.GetLength();
        for(int i = 0; i < len; i ++)
        {
            MapNodeItem nodeItem = new MapNodeItem();
            nodeItem.Load(rootJson.Get(i));
            // On a duplicate position the first entry is kept and every later one is dropped.
            if(mNodeDic.ContainsKey(nodeItem.NodePos))
            {
                nodeItem = null;
                continue;
            }
            mNodeDic.Add(nodeItem.NodePos, nodeItem);
        }
        rootJson = null;

        // Broadcast only after the dictionary is filled, so listeners can query nodes at once.
        EventNotificationCenter.GetInstance().Broadcast("map_node_manager_init_over");
        EventNotificationCenter.GetInstance().AddListener("player_info_clear", FreeItem);
        EventNotificationCenter.GetInstance().AddListener("visit_info_clear", FreeItem);
        EventNotificationCenter.GetInstance().AddListener("Manager_Clear", FreeItem);
    }

    /// <summary>
    /// Calls Free on every node when player, visit or manager data is cleared; the dictionary keeps
    /// its entries.
    /// </summary>
    void FreeItem()
    {
        foreach(MapNodeItem item in mNodeDic.Values)
        {
            item.Free();
        }
    }

    public void OnTap(Gesture gesture)
    {
        // The release is forwarded only when a touch target is registered, the raycast hit an
        // object whose name lacks "node", no building is being dragged, and tapping is allowed.
        if(MultiTouch.Instance.Reg != null && gesture != null)
        if(gesture.Raycast.GameObject!=null && !gesture.Raycast.GameObject.name.Contains("node"))
        {
                if (!MultiTouch.Instance.isDraggingBuild && MultiTouch.Instance.CanTap)
                {
                    MultiTouch.Instance.Reg.GetComponent<MultiTouchItem>().OnRelease(gesture);
                }

        }
        if(OnItemTapEvent != null)
        {
            MapNodeItem nodeItem = GetNodeItemByGesture(gesture);
            if(nodeItem != null)
            {
                OnItemTapEvent(nodeItem);
                BJDebug.LogCG("MapNode OnClick : " + nodeItem.NodePos);
            }
        }
    }

    public Vector2 V3ToV2(Vector3 pos)
    {
        return new Vector2(pos.x, pos.z);
    }

    public MapNodeItem GetNodeItemByGesture(Gesture gesture)
    {
        ScreenRaycastData raycastData = gesture.Raycast;
        Vector3 worldPos = raycastData.Hit3D.point;
        // Each cell is 0.75 world units wide. For example, a hit at x 2.0, z -0.5 gives
        // floor(2.67) = 2 and floor(-0.67) = -1, so the key is (2, -1).
        Vector2 nodePos = new Vector3(Mathf.Floor(worldPos.x / 0.75f), Mathf.Floor(worldPos.z / 0.75f));
        return GetNodeItemByPos(nodePos);
    }

    /// <summary>
    /// Uses x and z and ignores y; both overloads return null when no node exists at the position.
    /// </summary>
    public MapNodeItem GetNodeItemByPos(Vector3 pos)
    {
        MapNodeItem node;
        mNodeDic.TryGetValue(V3ToV2(pos), out node);
        return node;
    }

    public MapNodeItem GetNodeItemByPos(Vector2 pos)
    {
        MapNodeItem node;
        mNodeDic.TryGetValue(pos, out node);
        return node;
    }

    /// <summary>
    /// Nodes whose Group is above 1 count as land.
    /// </summary>
    public List<MapNodeItem> GetLandNodeItem()
    {
        List<MapNodeItem> tempList = new List<MapNodeItem>();
        foreach (MapNodeItem node in mNodeDic.Values)
        {
            if (node.Group > 1)
                tempList.Add(node);
        }
        return tempList;
    }

    /// <summary>
    /// Returns the live dictionary, so callers' changes alter the manager's own state.
    /// </summary>
    public Dictionary<Vector2,MapNodeItem> GetNodeDic()
    {
        return mNodeDic;
    }

    /// <summary>
    /// Collects build positions of same-size footprints that fit beside the given one. For each
    /// column along x it tries the origin below (z - size.z), then above (z + size.z). For each row
    /// along z it tries left, then right. Each step adds at most one position. With pos (4,0,6) and
    /// size (2,1,2), the first loop tries (4,4), (4,8), (5,4) and (5,8).
    /// </summary>
    public List<Vector3> TryGetBuildablePos(Vector3 pos,Vector3 size)
    {
        List<Vector3> list = new List<Vector3>();
        for(float i = pos.x; i < (pos.x + size.x); i ++)
        {
            Vector2 v2 = new Vector2(i, pos.z - size.z);
            if(FitAble(v2, size))
            {
                Vector3 fitedPos = mNodeDic[v2].BuildPos;
                list.Add(fitedPos);
                continue;
            }
            v2 = new Vector2(i, pos.z + size.z);
            if(FitAble(v2,size))
            {
                Vector3 fitedPos = mNodeDic[v2].BuildPos;
                list.Add(fitedPos);
                continue;
            }
        }
        for(float i = pos.z; i < (pos.z + size.z); i++)
        {
            Vector2 v2 = new Vector2(pos.x - size.x, i);
            if (FitAble(v2, size))
            {
                Vector3 fitedPos = mNodeDic[v2].BuildPos;
                list.Add(fitedPos);
                continue;
            }
            v2 = new Vector2(pos.x + size.x, i);
            if (FitAble(v2, size))
            {
                Vector3 fitedPos = mNodeDic[v2].BuildPos;
                list.Add(fitedPos);
                continue;
            }
        }
        return list;
    }

    /// <summary>
    /// The origin must exist with Status false. Then every cell of the size.x by size.z block from
    /// pos must also exist with Status false; size.y is ignored, and pos.y holds the z coordinate.
    /// </summary>
    public bool FitAble(Vector2 pos, Vector3 size)
    {
        if (!mNodeDic.ContainsKey(pos)||mNodeDic[pos].Status)
            return false;
        for (float i = pos.x; i < (pos.x + size.x); i++)
        {
            for (float j = pos.y; j < (pos.y + size.z); j++)
            {
                Vector2 temp2 = new Vector2(i, j);
                if (mNodeDic.ContainsKey(temp2) && !mNodeDic[temp2].Status)
                    continue;
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Frees only footprint cells whose UserId equals ID; cells owned by another user are left as
    /// they are.
    /// </summary>
    public void Free(Vector3 pos,Vector3 size,int ID)
    {
        for (float i = pos.x; i < pos.x + size.x; i++)
        {
            for (float j = pos.z; j < pos.z + size.z; j++)
            {
                Vector2 temp2 = new Vector2(i, j);
                if (mNodeDic.ContainsKey(temp2)&&mNodeDic[temp2].UserId==ID)
                {
                   mNodeDic[temp2].Free();
                }
            }
        }
    }

    /// <summary>
    /// Writes userId into every footprint cell without checking a previous owner; cells with no
    /// node are appended to missList on every call.
    /// </summary>
    public void SetBeUsed(SimObject sim,int userId)
    {
        for (float i = sim.Position.x;i < sim.Position.x +sim.Size.x ;i ++)
        {
            for (float j = sim.Position.z; j < sim.Position.z + sim.Size.z;j++)
            {
                Vector2 v2 = new Vector2(i, j);
                if(mNodeDic.ContainsKey(v2))
                {
                    mNodeDic[v2].UserId = userId;
                }
                else
                {
                    missList.Add(v2);
                }
            }
        }
    }

    /// <summary>
    /// Generates node records by sweeping x from -150 to 150 and z from -140 to 140 (301 × 281
    /// cells). For each cell it puts the camera 100 units above, raycasts down through TempNode's
    /// position, and records the nearest group height and field id of what it hits.
    /// </summary>
    IEnumerator DrawNodeItem()
    {
        yield return new WaitForEndOfFrame();
        TempNode = transform.Find("TempNode").GetComponent<SimObject>();
        TempNode.gameObject.SetActive(true);
        if (TempNodeCamera != null)
        {
            TempNodeCamera.transform.localPosition = new Vector3(0, 100, 0);
            TempNodeCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
        }
        else
        {
            BJDebug.LogCR("TempNodeCamera is Null.");
        }



        Camera tempCamera = TempNodeCamera ?? UnityEngine.Camera.main;
        GameObject obj = GameObject.Instantiate(TempNode.gameObject) as GameObject;
        for (int i = -150; i <= 150; ++i)
        {
            for (int j = -140; j <= 140; ++j)
            {
                tempCamera.transform.localPosition = new Vector3(i, 100, j);
                TempNode.Position = new Vector3(i, 0, j);

                // Converting to viewport and back gives a ray from the camera through the node's
                // point.
                Ray ray = tempCamera.ViewportPointToRay(tempCamera.WorldToViewportPoint(TempNode.transform.position));
                RaycastHit castHit = PhysisUtil.RayCastGetFirstMeshCollider(ray);
                // A collider named with at most two characters gives the field id. It is flattened
                // and pushed to local z -1.4 so the same ray can be cast again to hit the surface
                // behind it; its scale and position are then restored.
                if (castHit.collider != null && castHit.collider.gameObject.name.Length <= 2)
                {
                    fieldId = castHit.collider.gameObject.name;
                    GameObject tempNode = castHit.collider.gameObject;
                    Vector3 tempScale = castHit.collider.gameObject.transform.localScale;
                    Vector3 tempPos = castHit.collider.gameObject.transform.localPosition;

                    castHit.collider.gameObject.transform.localScale = new Vector3(1f, 1f, 0f);
                    castHit.collider.gameObject.transform.localPosition = new Vector3(castHit.collider.gameObject.transform.localPosition.x, castHit.collider.gameObject.transform.localPosition.y, -1.4f);
                    castHit = PhysisUtil.RayCastGetFirstMeshCollider(ray);
                    tempNode.transform.localScale = tempScale;
                    tempNode.transform.localPosition = tempPos;

                }
                else if (castHit.collider != null && castHit.collider.gameObject.name.Equals("build"))
                {
                    fieldId = "0";
                }
                else
                {
                    fieldId = "-1";
                }

                // No hit or a hit on "sea_Plane" produces no record, only a red debug line.
                if (castHit.collider != null && castHit.collider.name != "sea_Plane")
                {
                    // The hit height is scaled by 10 before matching. For example, y 0.42 becomes
                    // 4.2, and with group heights 0 and 5 the differences are 4.2 and 0.8, so
                    // height 5 is chosen.
                    MapNodeGroupItem nodeGroupItem = Roundest(castHit.point.y * 10);

                    if (nodeGroupItem != null)
                    {
                        Vector3 nodePos = new Vector3(i, nodeGroupItem.Height, j);

                        GameObject nodeTemp = NGUITools.AddChild(gameObject, TempNode);

                        if (nodeTemp.GetComponent<BoxCollider>() == null)
                        {
                            nodeTemp.AddComponent<BoxCollider>();
                        }

                        if (nodeTemp.GetComponent<SimObject>() == null)
                        {
                            nodeTemp.AddComponent<SimObject>();
                            nodeTemp.GetComponent<SimObject>().Size = new Vector3(1, 10, 1);
                        }

                        nodeTemp.GetComponent<SimObject>().Position = nodePos;
                        nodeTemp.SetActive(true);
                        Debug.DrawLine(ray.origin, ray.origin + ray.direction * 9999, Color.green);
                        if (castHit.collider.gameObject.name.Length <= 2)
                        {
                            fieldId = castHit.collider.gameObject.name;
                        }

                        // Hits named "haitan" or "shan" always get field id -1, overriding the
                        // short-name rule above.
                        if (castHit.collider.gameObject.name.Equals("haitan") || castHit.collider.gameObject.name.Equals("shan"))
                        {
                            fieldId = "-1";
                        }
                        Vector4 v4 = new Vector4(i, j,nodeGroupItem.Id,int.Parse(fieldId));
                        nodeTempList.Add(v4);
                    }
                }
                else 
                {
                    Debug.DrawLine(ray.origin, ray.origin + ray.direction * 9999, Color.red); 
                }
            }
        }
        // Saves once, after the whole sweep has finished.
        Save();
    }

    /// <summary>
    /// Writes each record as a four-element array [x, z, group id, field id] inside one JSON array.
    /// </summary>
    public void Save()
    {
        JsonValue root = JsonValue.Array();

        foreach (Vector4 tempV4 in nodeTempList)
        {
            JsonValue item = JsonValue.Array();

            item.Add(tempV4.x);
            item.Add(tempV4.y);
            item.Add(tempV4.z);
            item.Add(tempV4.w);
            root.Add(item);
        }
        BJUtility.SaveJsonConfig("MapNodeConfig_", root);
        Debug.Log("保存成功");
    }

    /// <summary>
    /// Returns the group whose Height is nearest to height. Only differences below 100 qualify, so
    /// it returns null when every group is farther away; on a tie the group met first is kept.
    /// </summary>
    public MapNodeGroupItem Roundest(float height)
    {
        Dictionary<int, MapNodeGroupItem> dict = MapNodeGroup.Instance.GetGroupDict();
        float tempHeight = 100f;
        MapNodeGroupItem item = null;
        foreach(MapNodeGroupItem temp in dict.Values)
        {
            float tempTemp = Mathf.Abs(temp.Height - height);

            if(tempTemp < tempHeight)
            {
                tempHeight = tempTemp;
                item = temp;
                continue;
            }
        }

        return item;
    }

    /// <summary>
    /// For each loaded node it places the camera 100 units above, casts a ray toward the point at y
    /// 3.9, and sets FieldId from the first mesh collider hit's name parsed as an int. Nodes with
    /// no hit keep their FieldId. The loop runs within one frame, followed by a single 0.1 second
    /// wait.
    /// </summary>
    IEnumerator ReSetMapNodeField()
    {
        float tempCameraHeight = 100f;

        if (TempNodeCamera != null)
        {
            TempNodeCamera.transform.localPosition = new Vector3(0, tempCameraHeight, 0);
            TempNodeCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
        }
        else
        {
            BJDebug.LogCR("TempNodeCamera is Null.");
        }
        Camera tempCamera = TempNodeCamera ?? UnityEngine.Camera.main;


        foreach (MapNodeItem nodeItem in mNodeDic.Values)
        {
            Vector3 nodeLocalPosition = new Vector3(nodeItem.NodePos.x, 0, nodeItem.NodePos.y);
            tempCamera.transform.localPosition = new Vector3(nodeLocalPosition.x, tempCameraHeight, nodeLocalPosition.z);

            Vector3 pos = new Vector3(nodeLocalPosition.x, 3.9f, nodeLocalPosition.z);
            Ray ray = tempCamera.ViewportPointToRay(tempCamera.WorldToViewportPoint(pos));
            IList<RaycastHit> castHitList = PhysisUtil.GetFirstTListByAndReturnRay<MeshCollider>(ray);
            if (castHitList != null && castHitList.Count != 0)
            {
                RaycastHit castHit = castHitList[0];

                nodeItem.FieldId = int.Parse(castHit.transform.name);
            }
            Debug.DrawLine(ray.origin, ray.origin + ray.direction * 9999, Color.green);
        }
        yield return new WaitForSeconds(0.1f);
    }
}
