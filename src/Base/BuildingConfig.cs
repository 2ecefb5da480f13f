/*
 * Turns one building's config record into typed values: per-upgrade costs and times, effect
 * resource ids, queue unlock prices, sell limits and placement data. The nested fields arrive as
 * JSON text and are parsed a second time. Load fills every property and table, and the type read
 * from the record picks which part of the "other" block is parsed. Type-specific fields therefore
 * keep their defaults for other types. The getters then look up these tables by upgrade count,
 * queue slot or resource type. Calling Load again appends to the lists and re-adds dictionary
 * keys, which Dictionary.Add rejects with an exception.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// 建筑配置数据类
    /// </summary>
    public class BuildingConfig
    {
        /// <summary>
        /// Build time per upgrade step, at the same index as its CostInfo in costList, because Load
        /// appends both from the same cost entry.
        /// </summary>
        List<int> time = new List<int>();
        List<CostInfo> costList = new List<CostInfo>();
        /// <summary>
        /// Resource config ids from the effect array; GetOpenRes resolves them and filters out the
        /// ones that are not available.
        /// </summary>
        public List<int> AllRes = new List<int>();
        /// <summary>
        /// Diamond price per queue slot, keyed by the number of slots already open; filled only for
        /// factories and exchanges.
        /// </summary>
        Dictionary<int, int> diamondCostDic = new Dictionary<int, int>();
        /// <summary>
        /// Sell cap per resource type, filled only for exchanges.
        /// </summary>
        Dictionary<int, int> sellLimitDic = new Dictionary<int, int>();
        /// <summary>
        /// Ids read from roleDec, filled only for role buildings.
        /// </summary>
        public List<int> RoleRes = new List<int>();
        /// <summary>
        /// Cached localized name; see Name.
        /// </summary>
        string mName;

        /// <summary>
        /// 加载建筑数据
        /// </summary>
        /// <param name="json">传入的数据</param>
        public void Load(JsonValue json)
        {
            Id = json.Get("id").GetInt();
            Type = json.Get("type").GetInt();
            // cost, effect, other, size and init hold JSON text inside the record, so each one is
            // parsed again into its own JsonValue.
            costJson = JsonUtility.ToObjectFromJS(json.Get("cost").GetString());
            CostInfo cost = null;
            // Each cost entry gives one CostInfo and one time at the same index, so entry i
            // describes step i for both GetCostInfoByNum and GetTimeByNum.
            for (int i = 0, max = costJson.GetLength(); i < max; i++)
            {
                cost = new CostInfo();
                cost.InitInfo(costJson.Get(i).Get("item"));
                costList.Add(cost);
                time.Add(costJson.Get(i).Get("time").GetInt());
            }
            JsonValue effectJson = JsonUtility.ToObjectFromJS(json.Get("effect").GetString());
            for (int i = 0, max = effectJson.GetLength(); i < max; i++)
            {
                AllRes.Add(effectJson.Get(i).GetInt());
            }

            // A negative envValue counts as development and a non-negative one as environment, so
            // only one of the two is set: -5 gives Develop 5 and leaves Environment 0, while 5
            // gives Environment 5.
            int envValue = json.Get("envValue").GetInt();
            if (envValue < 0)
            {
                Develop = UnityEngine.Mathf.Abs(envValue);
            }
            else
            {
                Environment = envValue;
            }
            JsonValue otherJson = JsonUtility.ToObjectFromJS(json.Get("other").GetString());
            // When "other" parses to null, HideIfZero, CreateNext and Sort keep their defaults.
            if (otherJson != null)
            {
                HideIfZero = (bool)otherJson.Get("hide").GetBoolean();
                CreateNext = (bool)otherJson.Get("createNext").GetBoolean();
                Sort = (int)otherJson.Get("sort").GetInt();
            }

            if (Type == (int)BuildingType.Factory)
            {                
                JsonValue levelRes = otherJson.Get("unlock");
                for (int i = 0, max = levelRes.GetLength(); i < max; i++)
                {
                    // Queue slot 1 is free and a price is looked up by the number of slots already
                    // open, so three prices give keys 1, 2 and 3 and a MaxQueue of 4.
                    diamondCostDic.Add(i + 1, levelRes.Get(i).GetInt());
                }
                MaxQueue = 1 + diamondCostDic.Count;                
            }
            else if (Type == (int)BuildingType.Exchange)
            {
                // Exchange columns up to openCount are open from the start, so the first unlock
                // price is keyed at openCount: openCount 2 with three prices gives keys 2, 3 and 4
                // and a MaxQueue of 5.
                int openCount = (int)otherJson.Get("columnOpenNum").GetInt();
                JsonValue levelRes = otherJson.Get("unlock");
                for (int i = 0, max = levelRes.GetLength(); i < max; i++)
                {
                    diamondCostDic.Add(i + openCount, levelRes.Get(i).Get("cost").Get(0).Get("num").GetInt());
                }
                MaxQueue = openCount + diamondCostDic.Count;

                // Sell caps are keyed by resource type; a repeated type in the data makes
                // Dictionary.Add throw.
                JsonValue sellLevelRes = otherJson.Get("sell").Get("sellMaxNum");
                for (int i = 0, max = sellLevelRes.GetLength(); i < max; i++)
                {
                    sellLimitDic.Add(sellLevelRes.Get(i).Get("type").GetInt(), sellLevelRes.Get(i).Get("num").GetInt());
                }
            }
            else if (Type == (int)BuildingType.TradePort)
            {
                MaxQueue = 1;
            }
            else if (Type == (int)BuildingType.Decoration)
            {
                MaxQueue = 0;
                // The link list holds the linked ids from the data plus this building's own Id,
                // appended last, so after Load it has at least one entry.
                ConnectType = (RoadConnectType)otherJson.Get("connectType").GetInt();
                LinkList = new List<int>();
                JsonUtility.CopyJsonToIntList(otherJson.Get("link"), LinkList);
                LinkList.Add(Id);
            }
            else if (Type == (int)BuildingType.Role)
            {
                JsonValue roleRes = otherJson.Get("roleDec");
                for (int i = 0, max = roleRes.GetLength(); i < max; i++)
                {
                    RoleRes.Add(roleRes.Get(i).GetInt());
                }
            }
            else if (Type == (int)BuildingType.Tree)
            {
                // Both clear items are created with count 1, while the help reward's count comes
                // from helpCoin.
                NormalGrowTimes = otherJson.Get("times").GetInt();
                HelpGrowTimes = otherJson.Get("helpTimes").GetInt();
                NormalItem = KnapsackItem.Create(otherJson.Get("clearId").GetInt(), 1);
                SpecialItem = KnapsackItem.Create(otherJson.Get("helpClearId").GetInt(), 1);
                HelpRewardItem = KnapsackItem.Create(101, otherJson.Get("helpCoin").GetInt());
                Environment = otherJson.Get("env").GetInt();
                // For a tree, these values replace the Develop or Environment set
                // from envValue above.
                Develop = otherJson.Get("Develop").GetInt();
            }
            else if (Type == (int)BuildingType.Festival)
            {
                ProduceTime = otherJson.Get("produceTime").GetInt();
                FestivalRewardInfo = new RewardInfo();
                FestivalRewardInfo.InitInfo(otherJson.Get("rewardInfo"));
            }
            else
            {
                // The Role, Tree and Festival branches do not set MaxQueue either, so it stays 0
                // for them as well; only Factory, Exchange and TradePort get a non-zero queue.
                MaxQueue = 0;
            }
            JsonValue sizeJson = JsonUtility.ToObjectFromJS(json.Get("size").GetString());
            Size = new UnityEngine.Vector3(sizeJson.Get("x").GetFloat(), sizeJson.Get("y").GetFloat(), sizeJson.Get("z").GetFloat());

            InitJson = JsonUtility.ToObjectFromJS(json.Get("init").GetString());
            IsInit = InitJson.Get("init").GetBoolean();
            CanMove = InitJson.Get("canmove").GetBoolean();
            if (!CanMove)
            {
                // A building that cannot move takes its fixed position from the first posarray
                // entry. A non-zero group replaces y with that map group's Height, so the
                // positionY from the data is ignored then.
                JsonValue posJson = InitJson.Get("posarray").Get(0);
                float x = posJson.Get("positionX").GetFloat();
                float y = posJson.Get("positionY").GetFloat();
                float z = posJson.Get("positionZ").GetFloat();
                int group = posJson.Get("group").GetInt();
                if (group != 0)
                    y = MapNodeGroup.Instance.GetGroupItemById(group).Height;
                InitPos = new UnityEngine.Vector3(x, y, z);
                InitEuler = posJson.Get("euler").GetInt();
            }
            CanCollect = InitJson.Get("cancollect").GetBoolean();

            //旋转数据
            JsonValue euleJson = InitJson.Get("euler");
            // EulerList is non-null after Load and empty when the init block has no euler array,
            // which makes CanRotate false.
            EulerList = new List<int>();
            if (euleJson != null && euleJson.GetLength() > 0)
            {
                JsonUtility.CopyJsonToIntList(euleJson, EulerList);
            }

            //开放等级
            OpenLevel = json.Get("openLevel").GetInt();
            //组件类型
            GroupType = json.Get("groupType").GetInt();
        }

        /// <summary>
        /// 建筑ID
        /// </summary>
        /// <value>The identifier.</value>
        public int Id { get; private set; }

        public JsonValue costJson { get; private set; }
        /// <summary>
        /// 获得资源名称
        /// </summary>
        /// <value>名称.</value>
        public string Name
        {
            get
            {
                // The text is looked up on first read and cached; an empty result is not cached,
                // so the lookup repeats until it returns text.
                if (string.IsNullOrEmpty(mName))
                {
                    mName = LanguageTool.GetText(GlobalFormat.MapWidgetFormat(MapWidgetType.Building, Id));
                }
                return mName;
            }
        }

        /// <summary>
        /// 获得种类
        /// </summary>
        /// <value>类ID.</value>
        public int Type { get; private set; }

        public int ProduceTime { get; private set; }

        public BuildingType PerformType
        {
            get
            {
                // This one Id is shown as a tree whatever its Type; every other building uses its
                // Type cast to BuildingType.
                if (Id == 2000) return BuildingType.Tree;
                if (Type == (int)BuildingType.Decoration) return BuildingType.Decoration;
                return (BuildingType)Type;
            }
        }

        /// <summary>
        ///  表现类中读取的Id，尽量和执行逻辑的Id分开
        /// </summary>
        /// <value>The perform identifier.</value>
        public int PerformId
        {
            get
            {
                if (Type == (int)BuildingType.Centre) return 10000;//特殊处理，当建造类型为建设中心的所有表现都读取一样的Id
                return Id;
            }
        }
        /// <summary>
        /// 根据当前次数获取到对应的时间
        /// </summary>
        /// <returns>The time.</returns>
        /// <param name="num">Number.</param>
        public int GetTimeByNum(int num)
        {
            // An index above the last entry clamps to it, so with times [60, 120, 300] num 5
            // returns 300; with no cost entries the result is 0.
            return time.Count > 0 ? time[UnityEngine.Mathf.Min(time.Count - 1, num)] : 0;
        }

        public List<ResourcesConfig> GetOpenRes(int level, bool addLast = false)
        {
            // Keeps enabled resources, but a resource tied to a festival is kept only while that
            // festival's data exists and is enabled.
            List<ResourcesConfig> src = new List<ResourcesConfig>();
            ResourcesConfig config = null;
            for (int i = 0, max = AllRes.Count; i < max; i++)
            {
                config = ResourcesManager.Instance.GetResourcesConfigById(AllRes[i]);
                if (config != null && config.Enable)
                {
                    FestivalConfig festivalconfig = FestivalManager.Instance.GetConfigByRes(config.Id);
                    if (festivalconfig != null)
                    {
                        if (FestivalManager.Instance.GetData(festivalconfig.ID) != null
                            && FestivalManager.Instance.GetData(festivalconfig.ID).Enable)
                        {
                            src.Add(config);
                        }

                    }
                    else
                    {
                        src.Add(config);
                    }

                }
            }
            // After sorting by OpenLevel, the unlocked entries form a prefix: with levels 1, 3 and
            // 5 and level 3 the result is [1, 3], and addLast appends the first locked entry to
            // give [1, 3, 5]. List.Sort is not stable, so entries with equal OpenLevel may come
            // back in any order.
            src.Sort((x, y) => { return x.OpenLevel.CompareTo(y.OpenLevel); });
            List<ResourcesConfig> canOpenLevel = new List<ResourcesConfig>();
            for (int i = 0, max = src.Count; i < max; i++)
            {
                if (src[i].OpenLevel <= level)
                {
                    canOpenLevel.Add(src[i]);
                }
                else
                {
                    if (addLast)
                        canOpenLevel.Add(src[i]);
                    // Because the list is sorted, no later entry can be unlocked, so the scan
                    // stops at the first locked one.
                    break;
                }
            }
            return canOpenLevel;
        }

        /// <summary>
        /// 尺寸
        /// </summary>
        /// <value>The size.</value>
        public UnityEngine.Vector3 Size { get; private set; }

        /// <summary>
        /// 地图资源初始化放置
        /// </summary>
        /// <value>是否是初始化放置的资源</value>
        public bool IsInit { get; private set; }

        /// <summary>
        /// 是否能移动
        /// </summary>
        /// <value>The can move.</value>
        public bool CanMove { get; private set; }

        /// <summary>
        /// 初始化位置
        /// </summary>
        /// <value>The position.</value>
        public UnityEngine.Vector3 InitPos { get; private set; }

        /// <summary>
        /// 初始化旋转角度
        /// </summary>
        /// <value>The euler.</value>
        public int InitEuler { get; private set; }

        /// <summary>
        /// 是否能收走
        /// </summary>
        /// <value>The can collect.</value>
        public bool CanCollect { get; private set; }

        public bool CanRotate
        {
            get
            {
                return EulerList != null && EulerList.Count > 0;
            }
        }
        
        public List<int> EulerList { get; private set; }

        ///节日奖励
        public RewardInfo FestivalRewardInfo { get; private set; }

        ///开放等级
        public int OpenLevel { get; private set; }

        /// <summary>
        /// 组件类型
        /// </summary>
        public int GroupType { get; private set; }

        /// <summary>
        /// 建筑附带的发展度
        /// </summary>
        /// <value>发展度.</value>
        public int Develop { get; private set; }

        /// <summary>
        /// 建筑附带的环境值
        /// </summary>
        /// <value>The environment.</value>
        public int Environment { get; private set; }

        /// <summary>
        /// 获取开始、升级的花费，如果num大于最后一个数据，返回倒数第一个，如果等于0返回第一个
        /// </summary>
        /// <returns>The cost info by number.</returns>
        /// <param name="num">Number.</param>
        public CostInfo GetCostInfoByNum(int num)
        {
            // num is one-based. With three costs, num 1 gives index 0, num 0 or less is clamped to
            // index 0 and num 5 is clamped to index 2. With no costs the result is null.
            return costList.Count > 0 ? costList[UnityEngine.Mathf.Max(0, UnityEngine.Mathf.Min(costList.Count - 1, num - 1))] : null;
        }

        /// <summary>
        /// 获取最大的队列数 commerceBuilding
        /// </summary>
        /// <value>The max queue.</value>
        public int MaxQueue { get; private set; }

        /// <summary>
        /// 建筑连接类型
        /// </summary>
        /// <value>The type of the connect.</value>
        public RoadConnectType ConnectType { get; private set; }

        /// <summary>
        /// Returns the diamond price for the slot keyed by index, the number of slots already open.
        /// When no price is stored, it logs and returns 0; this happens for index 0 on a factory,
        /// past the last unlock, and for every building that is not a factory or exchange.
        /// </summary>
        public int GetDiamondByQueue(int index)
        {
            int value = 0;
            if (diamondCostDic.ContainsKey(index))
            {
                value = diamondCostDic[index];
            }
            else
            {
                BJDebug.LogCR(string.Format("GetDiamondByQueue Error index{0}", index));
            }
            return value;
        }

        /// <summary>
        /// Returns the sell cap for a resource type, or logs and returns 0 when none is stored,
        /// which is the case for every building that is not an exchange.
        /// </summary>
        public int GetSellLimitByType(int resType)
        {
            int value = 0;
            if (sellLimitDic.ContainsKey(resType))
            {
                value = sellLimitDic[resType];
            }
            else
            {
                BJDebug.LogCR(string.Format("GetSellLimitByType Error resType{0}", resType));
            }
            return value;
        }

        /// <summary>
        /// The number of upgrade levels equals the number of cost entries, with a minimum of 1 when
        /// there are none.
        /// </summary>
        public int GetRoleMaxLevel()
        {
            return costList.Count > 0 ? costList.Count : 1;
        }
        public JsonValue InitJson { get; private set; }

        public int NormalGrowTimes { get; private set; }
        public int HelpGrowTimes { get; private set; }
        public KnapsackItem NormalItem { get; private set; }
        public KnapsackItem SpecialItem { get; private set; }
        public KnapsackItem HelpRewardItem { get; private set; }

        public List<int> LinkList { get; private set; }

        public bool HideIfZero { get; private set; }
        public bool CreateNext { get; private set; }
        public int Sort { get; private set; }
    }
}
