/*
 * A bag entry made of an item type and a count. Both Create overloads pass the type through
 * KnapsackManager.GetTrueType, so building types are stored without their 200000 offset. Every
 * count change goes through SetNum, which raises the manager's changeNumEvent only when this
 * object is the one the manager holds for its type.
 */
using System;

public class KnapsackItem
{
    private int num_;

    private int type_;

    public static KnapsackItem Create(JsonValue jsonData)
    {
        return Create(jsonData.Get("type").GetInt(), jsonData.Get("num").GetInt());
    }

    public static KnapsackItem Create(int type, int num)
    {
        // Example: Create(200015, 2) stores type 15 with count 2.
        return new KnapsackItem {type_ = KnapsackManager.GetTrueType(type), num_ = num};
    }

    public JsonValue ToJson()
    {
        JsonValue val = new JsonValue();
        val.Add("num", num_);
        val.Add("type", type_);
        return val;
    }

    public KnapsackItem Clone()
    {
        return Create(type_, num_);
    }

    public void AddNum(int val)
    {
        SetNum(num_ + val);
    }

    public void DecNum(int val)
    {
        // The count is clamped at zero, so taking 8 from 5 leaves 0.
        SetNum(Math.Max(num_ - val, 0));
    }

    public void DecAllNum()
    {
        SetNum(0);
    }

    public void SetNum(int val)
    {
        num_ = val;
        // The identity check calls KnapsackManager.GetItem, which adds a zero-count entry for the
        // type if the manager has none. Copies held in rule lists therefore stay silent.
        if (null != KnapsackManager.Instance && KnapsackManager.Instance.GetItem(type_) == this && null != KnapsackManager.Instance.changeNumEvent)
        {
            KnapsackManager.Instance.changeNumEvent(type_);
        }
    }

    public void SetType(int type)
    {
        // Stores the raw value without the GetTrueType step that Create applies.
        type_ = type;
    }

    public int GetNum()
    {
        return num_;
    }

    public int GetItemType()
    {
        return type_;
    }

    /// <summary>
    /// Sorts by descending type, so comparing 3 with 7 returns 1 and higher types come first. Any
    /// object that is not a KnapsackItem compares equal.
    /// </summary>
    public int CompareTo(object other)
    {
        if (!(other is KnapsackItem))
        {
            return 0;
        }
        KnapsackItem otherVal = (KnapsackItem) other;
        if (type_ < otherVal.GetItemType())
        {
            return 1;
        }
        if (type_ == otherVal.GetItemType())
        {
            return 0;
        }
        return -1;
    }
}
