/*
 * Loads every resource config from the GameConfigResource JSON on Manager_Init into a dictionary
 * keyed by id. It answers lookups by id, warehouse, type and rarity. It also keeps a list of seed
 * ids and sums coin and exp ranges for a set of items. Manager_Clear empties the configs and
 * unsubscribes, but leaves the seed list as it is.
 */
using System.Collections.Generic;
using System.Linq;

namespace Base
{
    public class ResourcesManager : LMonoBehaviour
    {
        public static ResourcesManager Instance;

        private const string CONFIG_RES_PATH = "GameConfigResource";

        /// <summary>
        /// Ids whose missing config is not logged as an error. A lookup still returns null for
        /// them.
        /// </summary>
        public static List<int> specialItem;
        
        static ResourcesManager()
        {
            List<int> tempList = new List<int>();
            tempList.Add(0);
            tempList.Add(101);
            tempList.Add(102);
            tempList.Add(100003);
            tempList.Add(100005);
            tempList.Add(100006);
            tempList.Add(100007);
            tempList.Add(100008);
            tempList.Add(100009);
            tempList.Add(100010);
            tempList.Add(100011);
            tempList.Add(100012);
            specialItem = tempList;
        }

        public ResourcesManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        public void InitConfig()
        {
            JsonValue json = BJUtility.LoadJsonConfig(CONFIG_RES_PATH);
            JsonValue jsonRoot = json.Get("root");
            for (int i = 0, length = jsonRoot.GetLength(); i < length; i++)
            {
                ResourcesConfig resource = new ResourcesConfig();
                resource.Load(jsonRoot.Get(i));
                // Dictionary.Add throws on a repeated id, so duplicate rows, or a second
                // InitConfig without Clear, raise an exception.
                resConfigDic.Add(resource.Id, resource);
            }
        }

        private Dictionary<int, ResourcesConfig> resConfigDic = new Dictionary<int, ResourcesConfig>();

        private List<int> seedList = new List<int>(); 

        // 摧毁处理
        private void Clear()
        {
            Instance = null;
            resConfigDic.Clear();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        /// <summary>
        /// Appends without checking, so the same id can be listed twice.
        /// </summary>
        public void AddSeed(List<int> resList)
        {
            seedList.AddRange(resList);
        }

        public bool IsSeed(int resId)
        {
            return seedList.Contains(resId);
        }

        public ResourcesConfig GetResourcesConfigById(int id)
        {
            ResourcesConfig config = null;
            if (resConfigDic.ContainsKey(id))
            {
                config = resConfigDic[id];
            }
            else if (!specialItem.Contains(id))
            {
                BJDebug.LogError(string.Format("GetResourcesConfigById Error Id{0}", id));
            }
            return config;
        }

        /// <summary>
        /// Warehouse 0 collects ids above 100000 and types that map to no warehouse. The order
        /// follows dictionary enumeration.
        /// </summary>
        public List<ResourcesConfig> GetResourcesByWarehouse(int id)
        {
            List<ResourcesConfig> retList = new List<ResourcesConfig>();
            foreach (ResourcesConfig config in resConfigDic.Values)
            {
                if (config.WarehouseId == id)
                {
                    retList.Add(config);
                }
            }
            return retList;
        }

        public List<ResourcesConfig> GetResourcesByType(int type)
        {
            List<ResourcesConfig> retList = new List<ResourcesConfig>();
            foreach (ResourcesConfig config in resConfigDic.Values)
            {
                if (config.Type == type)
                {
                    retList.Add(config);
                }
            }
            return retList;
        }

        public List<int> GetResourcesIdList()
        {
            return resConfigDic.Keys.ToList();
        }

        public List<ResourcesConfig> GetResourcesByTypeAndRaraty(int type, int rarity)
        {
            return resConfigDic.Values.ToList().FindAll(r => r.Type == type && r.Rarity == rarity);
        }

        /// <summary>
        /// Adds per-item ranges scaled by count. One item with count 3, PriceMin 5 and PriceMax 8
        /// gives coins from 15 to 24. An id without a config returns null from the lookup, and the
        /// property reads that follow then throw.
        /// </summary>
        public KnapsackItemsReward GetItemsReward(List<KnapsackItem> items)
        {
            float coinMin = 0;
            float coinMax = 0;
            float expMin = 0;
            float expMax = 0;
            for (int i = 0; i < items.Count; i++)
            {
                KnapsackItem item = items[i];
                ResourcesConfig resConfig = Instance.GetResourcesConfigById(item.GetItemType());
                expMin += resConfig.ExpMin * item.GetNum();
                expMax += resConfig.ExpMax * item.GetNum();
                coinMin += resConfig.PriceMin * item.GetNum();
                coinMax += resConfig.PriceMax * item.GetNum();
            }
            return new KnapsackItemsReward(coinMin, coinMax, expMin, expMax);
        }
    }
}
