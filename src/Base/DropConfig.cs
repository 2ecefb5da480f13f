/*
 * Describes drop tables. Each DropConfig row holds a certain list and a probability list of
 * weighted DropRewardItem entries, parsed from string fields that hold JSON arrays.
 * CertainDropReward and ProbabilityDrop keep the entries whose level range covers the given level
 * and whose resource is already open at that level. They then hand those entries to
 * RollHelper.Roll with the row's drop count and gather the results into a RewardInfo.
 * GetDropReward returns every certain entry without filtering or rolling.
 */
using System.Collections.Generic;

namespace Base
{
    public class DropRewardItem : RollBase
    {
        public DropRewardItem(JsonValue json)
        {
            // The item and its weight come from the same JSON object.
            item = KnapsackItem.Create(json);
            Weight = json.Get("weight").GetFloat();

            if (json.HasKey("level"))
            {
                // level is a "min-max" string, so "3-10" gives MinLevel 3 and MaxLevel 10, and a
                // malformed value throws. Without the key both stay 0, which the drop methods read
                // as no level limit.
                string[] s = json.Get("level").GetString().Split('-');
                MinLevel = int.Parse(s[0]);
                MaxLevel = int.Parse(s[1]);
            }
        }

        public KnapsackItem item;

        public int MinLevel { get;private set; }
        public int MaxLevel { get; private set; }
    }

    public class DropConfig
    {
        private List<DropRewardItem> certainDrop = new List<DropRewardItem>();
        private List<DropRewardItem> probabilityDrop = new List<DropRewardItem>();

        public DropConfig()
        {

        }

        /// <summary>
        /// Load appends to the two lists, so each instance should be loaded only once.
        /// </summary>
        public void Load(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            int quality = json.Get("quality").GetInt();
            Quality = (BoxQuality)quality;
            Type = json.Get("type").GetInt();
            WorthMin = json.Get("worthMin").GetInt();
            WorthMax = json.Get("worthMax").GetInt();

            //certainDrop
            CertainDropTime = json.Get("certainDropTime").GetInt();
            // The detail field is a string that is parsed again into a JSON array.
            JsonValue j = JsonUtility.ToObjectFromJS(json.Get("certainDropDetail").GetString());
            for (int i = 0; i < j.GetLength(); i++)
            {
                certainDrop.Add(new DropRewardItem(j.Get(i)));
            }

            //probabilityDrop
            ProBabilityDropRate = json.Get("probabilityDropRate").GetInt();
            ProbabilityDropTime = json.Get("probabilityDropTime").GetInt();
            JsonValue m = JsonUtility.ToObjectFromJS(json.Get("probabilityDropDetail").GetString());
            for (int i = 0; i < m.GetLength(); i++)
            {
                probabilityDrop.Add(new DropRewardItem(m.Get(i)));
            }
        }

        //编号id
        public int ID { get; private set; }
        //类型
        public int Type { get; private set; }
        //价值下界
        public int WorthMin { get; private set; }
        //价值上界
        public int WorthMax { get; private set; }
        //必然掉落次数
        public int CertainDropTime { get; private set; }

        public RewardInfo CertainDropReward(int lv)
        {
            List<DropRewardItem> result = new List<DropRewardItem>();
            for (int i = 0;i < certainDrop.Count;i++)
            {
                // MaxLevel 0 means no level limit; otherwise both bounds are inclusive.
                if (certainDrop[i].MaxLevel == 0 ||( certainDrop[i].MinLevel<= lv && certainDrop[i].MaxLevel >= lv))
                {
                    int itemType = certainDrop[i].item.GetItemType();
                    ResourcesConfig config = ResourcesManager.Instance.GetResourcesConfigById(itemType);
                    // Items with no resource config pass, while those that open above lv are left
                    // out.
                    if (config != null && config.OpenLevel > lv)
                    {
                        continue;
                    }
                    result.Add(certainDrop[i]);
                }
            }
            result = RollHelper.Roll(result, CertainDropTime);
             
            RewardInfo r = new RewardInfo();
            for (int i = 0; i < result.Count; i++)
            {
                r.AddItem(result[i].item);
            }
            return r;
        }

        public RewardInfo GetDropReward()
        {
            RewardInfo r = new RewardInfo();
            for (int i = 0; i < certainDrop.Count; i++)
            {
                r.AddItem(certainDrop[i].item);
            }
            return r;
        }

        //概率掉落几率
        public int ProBabilityDropRate { get; private set; }
        //概率掉落次数
        public int ProbabilityDropTime { get; private set; }

        public RewardInfo ProbabilityDrop(int lv)
        {
            List<DropRewardItem> result = new List<DropRewardItem>();
            for (int i = 0; i < probabilityDrop.Count; i++)
            {
                if (probabilityDrop[i].MaxLevel == 0 || (probabilityDrop[i].MinLevel <= lv && probabilityDrop[i].MaxLevel >= lv))
                {
                    int itemType = probabilityDrop[i].item.GetItemType();
                    ResourcesConfig config = ResourcesManager.Instance.GetResourcesConfigById(itemType);
                    if (config != null && config.OpenLevel > lv)
                    {
                        continue;
                    }
                    result.Add(probabilityDrop[i]);
                }
            }

            // This uses the same level and open-level filter as CertainDropReward; only the list
            // and the count differ.
            result = RollHelper.Roll(result, ProbabilityDropTime);
             
            RewardInfo r = new RewardInfo();
            for (int i = 0; i < result.Count; i++)
            {
                r.AddItem(result[i].item);
            }
            return r;
        }

        public BoxQuality Quality { get; private set; }
        /// <summary>
        /// Example: a Quality value of 2 gives "box_type_2", which Name also uses as its text key.
        /// </summary>
        public string Icon { get { return string.Format("box_type_{0}",(int)Quality); } }
        public string Name { get { return LanguageTool.GetText(Icon); } }
    }
}
