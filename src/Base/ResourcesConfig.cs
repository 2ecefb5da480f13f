/*
 * Holds one resource's config row, which Load fills from JSON. It also derives a few values: a
 * warehouse id from the type, a reward built once on first use, a produce time scaled by
 * productivity, and a display name looked up on demand. KnapsackItemsReward is a plain holder for
 * coin and exp ranges.
 */
using System;

namespace Base
{
    public class ResourcesConfig 
    {
        private RewardInfo reward;
        private int produceTime;
        private string mName;

        public ResourcesConfig()
        {
        }

        public void Load(JsonValue json)
        {
            Id = json.Get("id").GetInt();
            Type = json.Get("type").GetInt();
            Cost = new CostInfo();
            // costInfo arrives as a JSON string, so it is parsed a second time before CostInfo
            // reads it.
            Cost.InitInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
            ProduceNum = json.Get("produceNum").GetInt();
            produceTime = json.Get("produceTime").GetInt();
            Exp = json.Get("exp").GetInt();
            OpenLevel = json.Get("openLevel").GetInt();

            PriceMin = json.Get("priceMin").GetInt();
            PriceMax = json.Get("priceMax").GetInt();
            TransactionMin = json.Get("transactionMin").GetInt();
            TransactionMax = json.Get("transactionMax").GetInt();
            ExpMin = json.Get("expMin").GetInt();
            ExpMax = json.Get("expMax").GetInt();

            Diamond = json.Get("diamond").GetInt();

            CanSale = json.Get("canSale").GetInt();
            CanStore = json.Get("canStore").GetInt();
            WarehouseId = 0;
            // Type 1 maps to warehouse 8000 and types 2, 3, 4, 5 and 7 map to 8001. Any other type
            // stays 0.
            if (Type == 1)
            {
                WarehouseId = 8000;
            }
            else if(Type == 2 || Type == 5 || Type == 7 || Type == 3 || Type == 4)
            {
                WarehouseId = 8001;
            }

            // Any id above 100000 ends with warehouse 0, whatever its type.
            if (Id > 100000)
            {
                WarehouseId = 0;
            }

            Rarity = json.Get("rarity").GetInt();
            Enable = json.Get("enable").GetInt() > 0;
            String desc = json.Get("desc").GetString();
            // desc is itself a JSON string holding key and buildid. When it is empty, DescKey
            // stays null and DescBuildId stays 0.
            if (!string.IsNullOrEmpty(desc))
            {
                JsonValue descJson = JsonUtility.ToObjectFromJS(desc);
                DescKey = descJson.Get("key").GetString();
                DescBuildId = descJson.Get("buildid").GetInt();
            }
            CanRecover = json.Get("canRecover").GetInt() == 1;
        }

        public int Id { get; protected set; }
        public int Type { get; protected set; }
        public int CanSale { get; protected set; }
        public int CanStore { get; protected set; }
        public CostInfo Cost { get; private set; }

        /// <summary>
        /// Built on first read from Exp (item 100003) and ProduceNum of this resource, then cached
        /// for later reads.
        /// </summary>
        public RewardInfo Reward
        {
            get
            {
                if (reward == null)
                {
                    reward = new RewardInfo();
                    reward.AddItem(KnapsackItem.Create(100003, Exp));
                    reward.AddItem(KnapsackItem.Create(Id, ProduceNum));
                }
                return reward;
            }
        }

        public int ProduceNum { get; private set; }
        public int ProduceTime
        {
            get
            {
                // A positive Productivity divides the base time and rounds up, so a base of 60 at
                // Productivity 2 gives 30. Zero or below returns the base time unchanged.
                return EnvManager.Instance.Productivity > 0
                    ? (int) Math.Ceiling(produceTime/EnvManager.Instance.Productivity)
                    : produceTime;
            }
        }

        public int Exp { get; private set; }
        public string Name
        {
            get
            {
                // The name is cached once found. An empty result is looked up again on the next
                // read.
                if (string.IsNullOrEmpty(mName))
                {
                    mName = GlobalFormat.KnapsackItemName(Id);
                }
                return mName;
            }
        }

        public int OpenLevel { get; private set; }

        public int PriceMin { get; private set; }

        public int PriceMax { get; private set; }

        public int TransactionMin { get; private set; }

        public int TransactionMax { get; private set; }

        public int ExpMin { get; private set; }

        public int ExpMax { get; private set; }

        public int Diamond { get; private set; }

        public int WarehouseId { get; private set; }

        public int Rarity { get; private set; }

        public bool IsCanSale
        {
            get { return CanSale == 1; }
        }

        public bool IsCanStore
        {
            get { return CanStore == 1; }
        }

        public bool Enable { get; private set; }

        public string DescKey { get; private set; }

        public int DescBuildId { get; private set; }

        public bool CanRecover { get; private set; }
    }

    public class KnapsackItemsReward
    {
        public KnapsackItemsReward(float coinMin, float coinMax, float expMin, float expMax)
        {
            CoinMin = coinMin;
            CoinMax = coinMax;
            ExpMin = expMin;
            ExpMax = expMax;
        }

        public float CoinMin { get; private set; }

        public float CoinMax { get; private set; }

        public float ExpMin { get; private set; }

        public float ExpMax { get; private set; }
    }
}
