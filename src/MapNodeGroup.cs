/*
 * Loads map node group entries (id, height, type) from a JSON config into a dictionary keyed by
 * id, and looks them up by id or by height. Awake sets the static instance. The constructor
 * subscribes to the "Manager_Init" notification, and the dictionary is only filled when that
 * notification fires, so lookups before then find nothing. The "Manager_Clear" notification
 * unsubscribes both handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapNodeGroupItem
{
    public int Id;
    public float Height;
    public int Type;

    /// <summary>
    /// Reads one element of the config's root array; each of the three fields is fetched by name.
    /// </summary>
    public MapNodeGroupItem(JsonValue json)
    {
        Id = json.Get("id").GetInt();
        Height = json.Get("height").GetFloat();
        Type = json.Get("type").GetInt();
    }
}

public class MapNodeGroup : MonoBehaviour
{
    #region 成员属性
    private const string Config_Path = "GameConfigMapNodeGroup";
    private static MapNodeGroup mInstance;
    private Dictionary<int, MapNodeGroupItem> mMapNodeDict = new Dictionary<int, MapNodeGroupItem>();
    public static MapNodeGroup Instance
    { get { return mInstance; } }
    public MapNodeGroup()
    {
        EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
        EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
    }
    public void Awake()
    {
        if (mInstance)
        {
            Debug.LogError("MapNodeGroup Constructor twice!!!");
        }
        mInstance = this;
    }
    private void Init()
    {
        JsonValue cioPath = BJUtility.LoadJsonConfig(Config_Path);
        JsonValue cioRoot = cioPath.Get("root");
        // Cleared first so that a repeated Manager_Init rebuilds the table instead of failing on
        // Add with ids already stored. A duplicate id inside the config itself still makes Add
        // throw.
        mMapNodeDict.Clear();
        for (int i = 0; i < cioRoot.GetLength(); i++)
        {
            MapNodeGroupItem item = new MapNodeGroupItem(cioRoot.Get(i));
            mMapNodeDict.Add(item.Id, item);
        }
    }
    public MapNodeGroupItem GetGroupItemById(int groupId)
    {
        MapNodeGroupItem item;
        // TryGetValue leaves item at its default, so an unknown id returns null.
        mMapNodeDict.TryGetValue(groupId, out item);
        return item;
    }
    public int GetGroupId(float height)
    {
        int ret = -1;
        foreach (MapNodeGroupItem item in mMapNodeDict.Values)
        {
            // float.Epsilon is the smallest positive float, so this only holds for exactly equal
            // heights: 2.0 matches 2.0 but not 2.0001. The first match in dictionary order wins,
            // and with no match the result stays -1.
            if (Mathf.Abs(item.Height - height) < float.Epsilon)
            {
                ret = item.Id;
                break;
            }
        }
        return ret;
    }
    public Dictionary<int, MapNodeGroupItem> GetGroupDict()
    {
        return mMapNodeDict;
    }
    private void Clear()
    {
        EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
        EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
    }
    #endregion
}
