/*
 * Item lists for costs and rewards. RuleInfo keeps plain items and building items in two separate
 * lists and merges entries of the same type by adding their counts. It reads a JSON array in which
 * building entries carry types offset by 200000, moving them into buildItems with the offset
 * removed, and ToJson adds the offset back. The generic RuleInfo<T> adds factories that build a
 * CostInfo or RewardInfo, reading "costInfo" or "rewardInfo" according to IsReward, which their
 * constructors set. It also makes scaled copies and reads or writes the building list on its own.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class RuleInfo
{
    /// <summary>
    /// Set by the CostInfo and RewardInfo constructors. It chooses the JSON key in
    /// RuleInfo&lt;T&gt;.Create.
    /// </summary>
    public bool IsReward {get; protected set;}

    protected List<KnapsackItem> items = new List<KnapsackItem>();
    protected List<KnapsackItem> buildItems = new List<KnapsackItem>();

    protected RuleInfo()
    {
    }

    public List<KnapsackItem> GetItems()
    {
        return items;
    }

    public List<KnapsackItem> GetBuildItems()
    {
        return buildItems;
    }

    public void InitInfo(JsonValue ruleJson)
    {
        // Only items is cleared, so building entries from repeated calls pile up in buildItems.
        items.Clear();
        if (null != ruleJson && !ruleJson.IsNull())
        {
            for (int i = 0, n = ruleJson.GetLength(); i < n; i++)
            {
                AddItem(ruleJson.Get(i));
            }
        }
    }

    public void AddItem(JsonValue itemJson)
    {
        int type = itemJson.Get("type").GetInt();
        // Example: type 200015 with num 3 goes to buildItems as type 15 with count 3, while type
        // 15 goes to items.
        if (KnapsackManager.IsBuilding(type))
        {
            AddBuildItem(KnapsackItem.Create(KnapsackManager.GetTrueType(type), itemJson.Get("num").GetInt()));
        }
        else
        {
            AddItem(KnapsackItem.Create(itemJson));
        }
    }

    public void AddItem(KnapsackItem item)
    {
        if (null == item)
        {
            return;
        }

        int val = item.GetNum();
        // Zero or negative counts are logged and dropped, so entries are only ever added with
        // positive counts.
        if (val <= 0)
        {
            BJDebug.LogCR("AddItem Num <= 0");
            return;
        }

        KnapsackItem existItem = GetItem(item.GetItemType());
        if (null == existItem)
        {
            // A fresh copy is stored, so later changes to the caller's item do not reach this
            // list.
            items.Add(KnapsackItem.Create(item.GetItemType(), item.GetNum()));
        }
        else
        {
            // Example: adding 2 of type 101 when 3 are held leaves one entry with count 5.
            existItem.AddNum(val);
        }
    }

    public void DecItem(KnapsackItem item)
    {
        int val = item.GetNum();
        if (val <= 0)
        {
            BJDebug.LogCR("DecItem Num <= 0");
            return;
        }

        // Types not in the list are ignored. For a listed type the count clamps at zero and the
        // entry stays.
        KnapsackItem existItem = GetItem(item.GetItemType());
        if (null != existItem)
        {
            existItem.DecNum(val);
        }
    }
    public void SetItem(KnapsackItem item)
    {
        if (item.GetNum() <= 0)
        {
            BJDebug.LogCR("SetItem Num <= 0");
            return;
        }

        KnapsackItem existItem = GetItem(item.GetItemType());
        if (null == existItem)
        {
            // Unlike AddItem, the caller's object itself is stored and stays shared with the
            // caller.
            items.Add(item);
        }
        else
        {
            existItem.SetNum(item.GetNum());
        }
    }

    /// <summary>
    /// Linear search that returns null on a miss. The argument is not normalized, so 200015 will
    /// not find an item stored as 15.
    /// </summary>
    public KnapsackItem GetItem(int type)
    {
        KnapsackItem retItem = null;
        foreach (KnapsackItem item in items)
        {
            if (item.GetItemType() == type)
            {
                retItem = item;
                break;
            }
        }
        return retItem;
    }

    public void AddBuildItem(KnapsackItem item)
    {
        if (null == item)
        {
            return;
        }
        int val = item.GetNum();
        if (val <= 0)
        {
            BJDebug.LogCR("AddItem Num <= 0");
            return;
        }

        KnapsackItem existItem = GetBuildItem(item.GetItemType());
        if (null == existItem)
        {
            buildItems.Add(KnapsackItem.Create(item.GetItemType(), item.GetNum()));
        }
        else
        {
            existItem.AddNum(val);
        }
    }

    public KnapsackItem GetBuildItem(int type)
    {
        KnapsackItem retItem = null;
        foreach (KnapsackItem item in buildItems)
        {
            if (item.GetItemType() == type)
            {
                retItem = item;
                break;
            }
        }
        return retItem;
    }

    public void AddRuleInfo(RuleInfo addInfo)
    {
        // Only plain items are merged in; the other rule's building items are not copied.
        for (int i = 0; i < addInfo.GetItems().Count; i++)
        {
            AddItem(addInfo.GetItems()[i]);
        }
    }

    public JsonValue ToJson()
    {
        JsonValue ruleJson = JsonValue.Array();
        for (int i = 0; i < items.Count; i++)
        {
            // Entries that have dropped to zero are left out of the output.
            if (items[i].GetNum() > 0)
            {
                ruleJson.Add(items[i].ToJson());
            }
        }

        for (int i = 0; i < buildItems.Count; i++)
        {
            if (buildItems[i].GetNum() > 0)
            {
                // This adds 200000 to the stored item for writing, then restores its type:
                // 15 is written as 200015 and stays 15.
                int trueType = buildItems[i].GetItemType();
                buildItems[i].SetType(trueType + 200000);
                ruleJson.Add(buildItems[i].ToJson());
                buildItems[i].SetType(trueType);
            }
        }

        return ruleJson;
    }
}

public abstract class RuleInfo<T> : RuleInfo where T : RuleInfo, new()
{
    protected RuleInfo()
    {
    }

    /// <summary>
    /// A null json gives an empty rule. Otherwise the key is chosen by IsReward, which the T
    /// constructor has already set.
    /// </summary>
    public static T Create(JsonValue json)
    {
        T info = new T();
        (info as RuleInfo).InitInfo(null == json ? null : json.Get((info as RuleInfo).IsReward ? "rewardInfo" : "costInfo"));
        return info;
    }

    public static T Create(KnapsackItem knap)
    {
        // A null or non-positive item leaves the new rule empty.
        T info = new T();
        (info as RuleInfo).AddItem(knap);
        return info;
    }

    /// <summary>
    /// Multiplies each plain item count by x, so 3 of type 101 scaled by 4 gives 12. Building items
    /// are not carried over. An x of zero or less gives an empty rule, because AddItem drops
    /// non-positive counts.
    /// </summary>
    public static T Scale(RuleInfo info, int x)
    {
        T info2 = new T();
        foreach (KnapsackItem knap in info.GetItems())
        {
            (info2 as RuleInfo).AddItem(KnapsackItem.Create(knap.GetItemType(), knap.GetNum() * x));
        }
        return info2;
    }

    /// <summary>
    /// Entries are appended as they come, with no merging of duplicates and no dropping of zero
    /// counts. KnapsackItem.Create strips the 200000 offset from each type.
    /// </summary>
    public void InitBuildInfo(JsonValue ruleJson)
    {
        buildItems.Clear();
        if (null != ruleJson && !ruleJson.IsNull())
        {
            for (int i = 0, n = ruleJson.GetLength(); i < n; i++)
            {
                buildItems.Add(KnapsackItem.Create(ruleJson.Get(i)));
            }
        }
    }

    /// <summary>
    /// Writes building types without the offset, unlike ToJson.
    /// </summary>
    public JsonValue BuildListToJson()
    {
        JsonValue ruleJson = JsonValue.Array();
        for (int i = 0; i < buildItems.Count; i++)
        {
            if (buildItems[i].GetNum() > 0)
            {
                ruleJson.Add(buildItems[i].ToJson());
            }
        }
        return ruleJson;
    }
}

public sealed class CostInfo : RuleInfo<CostInfo>
{
    public CostInfo()
    {
        IsReward = false;
    }
}

public sealed class RewardInfo : RuleInfo<RewardInfo>
{
    public RewardInfo()
    {
        IsReward = true;
    }
}
