/*
 * Holds the medal shop's goods, sorted by id, and its refresh count read from server JSON, and
 * answers lookups, the next refresh price and whether a slot is unlocked. Refresh replaces the
 * goods and fires onChange; BuySuccess marks a good as bought and passes its reward and price to
 * RewardManager.
 */
using System;
using System.Collections.Generic;
using BJFramework;

namespace Base
{
public class MedalData
{
    private int GridBase;
	private int pointBase;
	private int pointAdd;
	private List<ShopData> shopList = new List<ShopData>();
    public MedalData(JsonValue shopJson)
    {
        if (shopJson != null && !shopJson.IsNull())
        {
            RefreshTimes = shopJson.Get("refreshTimes").GetInt();
            LoadShopData (shopJson.Get ("shopGoods"));
        }

        // Config values are read even when no JSON was given.
        pointBase = GameConfigValuesManager.Instance.GetIntValue("ShopRefreshStartPrice");
        pointAdd = GameConfigValuesManager.Instance.GetIntValue("ShopRefreshAdd");
        GridBase = GameConfigValuesManager.Instance.GetIntValue("ShopBuildGridBase");
    }

	public int RefreshTimes { get; private set;}
	public List<ShopData> ShopList 
    {
        get 
        {
            return shopList;
        }
    }

    /// <summary>
    /// Appends to the list; Refresh clears it first.
    /// </summary>
    private void LoadShopData(JsonValue shopJson)
    {
        BJDebug.LogCG(this, JsonUtility.ToString(shopJson));
        ShopData data = null;
        for (int i = 0, count = shopJson.GetLength(); i < count; i++)
        {
            data = new ShopData();
            data.Load(shopJson.Get(i));
            shopList.Add(data);
        }

        shopList.Sort(delegate(ShopData x, ShopData y)
                      {
            return x.ID.CompareTo(y.ID);
        }
        );
    }

    public bool HasShopData(int id)
    {
        return GetData(id) != null;
    }

    public ShopData GetData(int id)
    {
        foreach (var item in shopList)
        {
            if (item.ID == id)
            {
                return item;
            }
        }

        return null;
    }

    public EventNotificationCenter.Callback onChange;
    public void Refresh(JsonValue json, bool manual)
    {
        // A manual refresh counts up locally; otherwise the count is taken from the JSON.
        if (manual)
        {
            RefreshTimes++;
        }
        else
        {
            RefreshTimes = json.Get("refreshTimes").GetInt();
        }
        shopList.Clear();
        LoadShopData(json.Get("shopGoods"));
        if (onChange != null)
        {
            onChange();
        }
    }
    public void BuySuccess(int shopID, JsonValue json)
    {
        var shop = GetData(shopID);
        shop.Buy();
        var rewardInfo = RuleInfo<RewardInfo>.Create(shop.Item);
        // The cost is Price units of item 100005.
        var costInfo = RuleInfo<CostInfo>.Create(KnapsackItem.Create(100005, shop.Price));

        RewardManager.Instance.ProcessCurrency(rewardInfo, costInfo, null, null);
    }

    public int GetCostPoint()
    {
        // With base 10, add 5 and two refreshes: 10 + 2 * 5 = 20.
        return pointBase + RefreshTimes * pointAdd;
    }

    public bool Unlock(ShopData data)
    {
        // Slots before GridBase are always open, and later ones only when MedalManager unlocks
        // them; data not in the list gives index -1, which passes whenever GridBase is zero or
        // more.
        int index = shopList.IndexOf(data);
        return  (index < GridBase || (index >= GridBase && MedalManager.Instance.Unlock));
    }
    public class ShopData
    {
        public EventNotificationCenter.Callback<KnapsackItem> onBuy;
        public int ID { get; private set; }
        public KnapsackItem Item { get; private set; }
        public int Price { get; private set; }
        public bool IsBuy { get; private set; }

        public void Load(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            // Any isBuy above zero counts as bought.
            IsBuy = json.Get("isBuy").GetInt() > 0;
            Price = json.Get("price").GetInt();
            Item = KnapsackItem.Create(json.Get("type").GetInt(), json.Get("num").GetInt());
        }

        public void Buy()
        {
            IsBuy = true;
            if (onBuy != null)
            {
                onBuy(Item);
            }
        }
    }

}
}
