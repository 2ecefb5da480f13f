/*
 * Unity singleton that owns the player's bag, a dictionary from normalized item type to
 * KnapsackItem. It also keeps a map of inspector-configured groups by id. The bag is filled from
 * the "bag" array of the "fetch_player_info" event and emptied on "player_info_clear" or
 * "Manager_Clear". Callers read and change counts through GetItem, GetItemNum, Cost, Reward and
 * ClearItem. Each of these first maps building types (200001–299999) down by 200000, so both forms
 * of a type reach the same entry.
 */
using System.Collections.Generic;
using UnityEngine;


public class KnapsackManager : MonoBehaviour
{
    public delegate void ChangeNumEvent(int type);

    public const int virtualDivideLine = 100000;

    private static KnapsackManager instance_;

    public KnapsackGroup[] groups = new KnapsackGroup[0];

    private Dictionary<int, KnapsackItem> data_ = new Dictionary<int, KnapsackItem>();

    private Dictionary<int, KnapsackGroup> groupsMap_ = new Dictionary<int, KnapsackGroup>();

    public KnapsackManager.ChangeNumEvent changeNumEvent;

    private KnapsackItem coinItem_;
    private KnapsackItem diamondItem_;
    private KnapsackItem expItem_;

    public static KnapsackManager Instance
    {
        get
        {
            return instance_;
        }
    }

    public void Awake()
    {
        // A second manager logs an error but still takes over the instance.
        if (instance_)
        {
            Debug.LogError("Constructor twice!!!");
        }
        instance_ = this;
        instance_.Init();
    }

    public virtual void Init()
    {
        for (int i = 0; i < groups.Length; i++)
        {
            // If group ids repeat, the later array entry wins.
            groupsMap_[groups[i].id] = groups[i];
        }
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
        EventNotificationCenter.GetInstance().AddListener("player_info_clear", Clear);
        EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
    }

    private void Clear()
    {
        // Every changeNumEvent subscriber is dropped as well. The cached coin, diamond and exp
        // items still refer to the previous objects until the next LoadNetInfo.
        changeNumEvent = null;
        data_.Clear();
    }

    public void LoadNetInfo(JsonValue profileJson)
    {
        JsonValue bagJson = profileJson.Get("bag");
        // A missing or null bag leaves the current contents as they are.
        if (null == bagJson || bagJson.IsNull())
        {
            return;
        }
        
        data_.Clear();
        for (int i = 0; i < bagJson.GetLength(); i++)
        {
            KnapsackItem item = KnapsackItem.Create(bagJson.Get(i));
            // When two entries share a normalized type, the later one replaces the earlier.
            data_[item.GetItemType()] = item;
        }

        // GetItem inserts zero-count entries for absent types, so all three cached references are
        // non-null after a load.
        coinItem_ = GetItem(101);
        diamondItem_ = GetItem(102);
        expItem_ = GetItem(100003);
    }

    public KnapsackItem GetItem(int typeId)
    {
        typeId = GetTrueType(typeId);
        KnapsackItem item;
        // Unlike GetItemNum, a miss inserts a zero-count item. The returned object is then the
        // stored one, and changes to it raise changeNumEvent.
        data_.TryGetValue(typeId, out item);
        if (null == item)
        {
            item = KnapsackItem.Create(typeId, 0);
            data_.Add(typeId, item);
        }
        return item;
    }

    public List<KnapsackItem> GetItems()
    {
        // The list is a copy, so adding to it or removing from it leaves the bag unchanged. The
        // item objects themselves are shared.
        List<KnapsackItem> items = new List<KnapsackItem>(data_.Values);
        return items;
    }

    public void Cost(int type, int val)
    {
        type = GetTrueType(type);
        KnapsackItem item;
        data_.TryGetValue(type, out item);
        if (null == item)
        {
            // A type the bag does not hold is ignored. Otherwise DecNum clamps the count at zero.
            return;
        }
        item.DecNum(val);
    }

    public void Reward(int type, int val)
    {
        type = GetTrueType(type);
        if (!data_.ContainsKey(type))
        {
            // The entry is created first so that AddNum runs on the stored item and raises
            // changeNumEvent.
            data_.Add(type, KnapsackItem.Create(type, 0));
        }
        data_[type].AddNum(val);
    }

    public void ClearItem(int type)
    {
        type = GetTrueType(type);
        KnapsackItem item;
        data_.TryGetValue(type, out item);
        if (null == item)
        {
            return;
        }
        item.DecAllNum();
    }

    public bool IsItemEnough(KnapsackItem costItem)
    {
        // Compares the requested count with the bag count of the same type, which is 0 for absent
        // types.
        int itemNum = GetItemNum(costItem.GetItemType());
        if (costItem.GetNum() > itemNum)
        {
            return false;
        }
        return true;
    }

    public int GetItemNum(int typeId)
    {
        typeId = GetTrueType(typeId);
        KnapsackItem item;
        if (data_.TryGetValue(typeId, out item))
        {
            return item.GetNum();
        }
        return 0;
    }

    public bool IsDiamondEnough(int cost)
    {
        // Needs LoadNetInfo to have run, since diamondItem_ is read here without the null fallback
        // GetDiamond uses.
        return cost <= diamondItem_.GetNum();
    }

    public int GetCoin()
    {
        return null != coinItem_ ? coinItem_.GetNum() : 0;
    }

    public int GetDiamond()
    {
        return null != diamondItem_ ? diamondItem_.GetNum() : 0;
    }

    public int GetExp()
    {
        return null != expItem_ ? expItem_.GetNum() : 0;
    }

    public static bool IsBuilding(int type)
    {
        // Both bounds are exclusive, so 200000 and 300000 are not buildings.
        return type > 200000 && type < 300000;
    }

    public static int GetTrueType(int type)
    {
        // Example: 200015 becomes 15, while 15 and 200000 come back unchanged.
        return IsBuilding(type) ? type - 200000 : type;

    }
}
