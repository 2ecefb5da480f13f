/*
 * Holds one store good read from JSON. Load fills every field, and Title defaults to a dollar
 * price. SetTitle replaces that title; ShopManager calls it with the strings the store returns.
 */
using UnityEngine;

public class ShopConfig
{
	public ShopConfig()
	{

	}

    public void Load(JsonValue json)
    {
        ID = json.Get("id").GetInt();
        Type = json.Get("type").GetInt();
        GoodType = json.Get("goodType").GetInt();
        Price = json.Get("price").GetDouble();
        Money = json.Get("money").GetInt();
        MoneyGift = json.Get("moneyGift").GetInt();
        Icon = json.Get("icon").GetString();
        Name = json.Get("name").GetString();
        iap = json.Get("iapId").GetString();
        adjustToken = json.Get("adjustToken").GetString();
        // Example: a price of 4.99 gives the title "$4.99" until SetTitle replaces it.
        Title = string.Format("${0}", Price);
    }

    public void SetTitle(string title)
    {
        Title = title;
    }


    public int ID { get; private set; }
    public int Type { get; private set; }
    public string Name { get; private set; }
    /// <summary>
    /// ShopManager matches this id against the store's product keys and joins it into the SDK
    /// product query.
    /// </summary>
    public string iap { get; private set; }
    public string adjustToken {get;private set;}
    public int GoodType { get; private set; }
    public double Price { get; private set; }
    public int Money { get; private set; }
    public int MoneyGift { get; private set; }
    public string Icon { get; private set; }
    public string Title { get; private set; }
}
