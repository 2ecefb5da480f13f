/*
 * Builds the string keys, display text and URLs that the game's UI, audio and map code use for
 * buildings, resources, ships, malls, tasks and islands. Most methods only fill a fixed pattern
 * with an id, such as "knapsack_item_{0}". Others pass that key on to LanguageManager or
 * LanguageTool to get localized text. A few first look up configs in BuildingManager,
 * ResourcesManager or DropAnimalManager. The two URL helpers read their base value from
 * GameConfigValuesManager once and keep it in a static field.
 */
using System;

namespace Base
{
    public static class GlobalFormat
    {
        /// <summary>
        /// Patterns shared by callers, filled with string.Format; for example, Slash with 3 and 10
        /// gives "3/10", and TaskPB with the same values gives "(3/10)".
        /// </summary>
        public const string Slash = "{0}/{1}";
        public const string ItemNum = "X{0}";
        public const string ValueAdd = "+{0}";
        public const string ValueDel = "-{0}";
        public const string TaskPB = "({0}/{1})";
        /// <summary>
        /// Suffixes that ResourcesTypeFormat appends for the unselected and selected states of a
        /// resource type image.
        /// </summary>
        public const string Normal = "normal";
        public const string Select = "select";
        public const string Money = "${0}";
        public const string Percentages = "{0}%";


        /// <summary>
        ///     MapWidget - 地面物件 ([类型/种类]_[物体ID])
        /// </summary>
        public static string MapWidgetFormat(MapWidgetType type, int buildId)
        {
            // Buildings are keyed by their config's PerformId rather than the building id, so
            // several building ids can share one visual key. Other widget types use the id as
            // given.
            int performId = buildId;
            if (type == MapWidgetType.Building)
            {
                performId = BuildingManager.Instance.GetBuildingConfigByID(buildId).PerformId;
            }
            else if (type == MapWidgetType.Animal)
            {
                // Animals skip the type_id pattern and return whatever name DropAnimalManager
                // gives for the id.
                return DropAnimalManager.Instance.GetAnimalNameById(performId);
            }
            // For example, a Building whose config has PerformId 7 gives "building_7", with the
            // enum name lowercased.
            return string.Format("{0}_{1}", type.ToString().ToLower(), performId);
        }

        /// <summary>
        ///     建筑详细信息
        /// </summary>
        public static string BuildingDetail(int buildId)
        {
            return LanguageManager.GetInstance().GetText(string.Format("building_detail_{0}", buildId));
        }

        /// <summary>
        ///     建筑名称
        /// </summary>
        public static string BuildingName(int buildId)
        {
            // The name key uses PerformId, not buildId, so buildings that share a PerformId also
            // share a name.
            int performId = BuildingManager.Instance.GetBuildingConfigByID(buildId).PerformId;
            return LanguageTool.GetText(string.Format("building_{0}", performId));
        }

        /// <summary>
        ///     建造分类 -
        /// </summary>
        public static string BuildingTypeFormat(int buildId)
        {
            return string.Format("build_type_{0}", buildId);
        }

        public static string BuildReapSprFormat(int buildId)
        {
            return string.Format("build_reap");
        }

        public static string BuildingLock(int buildId)
        {
            return string.Format("build_lock_{0}", buildId);
        }

        public static string BuildingGroup(int buildType)
        {
            // Reuses the build_type_ key from BuildingTypeFormat as a language key, so the image
            // key and the text key for a group stay the same.
            return LanguageManager.GetInstance().GetText(BuildingTypeFormat(buildType));
        }

        /// <summary>
        ///     原料图片 - 原料ID
        /// </summary>
        public static string KnapsackItemFormat(int resId)
        {
            return string.Format("knapsack_item_{0}", resId);
        }

        public static string KnapsackItemName(int resId)
        {
            return LanguageManager.GetInstance().GetText(KnapsackItemFormat(resId));
        }

        /// <summary>
        ///     原料分类图片 - 是否选择
        /// </summary>
        public static string ResourcesTypeFormat(int type, bool state)
        {
            // For example, type 2 selected gives "res_type_2_select", and type 2 unselected gives
            // "res_type_2_normal".
            return string.Format("res_type_{0}_{1}", type, state ? Select : Normal);
        }

        public static string ResourcesTypeName(int type)
        {
            return LanguageManager.GetInstance().GetText(string.Format("res_type_{0}", type));
        }

        public static string ResourcesDesc(int resId)
        {
            // Returns an empty string when the resource has no config or its DescKey is empty.
            ResourcesConfig config = ResourcesManager.Instance.GetResourcesConfigById(resId);
            if (config != null && !string.IsNullOrEmpty(config.DescKey))
            {
                // A DescBuildId of 0 means no building is named. Otherwise that building's config
                // Name fills {0} in the localized description.
                string containerId = config.DescBuildId == 0 ? 
                    string.Empty :
                    BuildingManager.Instance.GetBuildingConfigByID(config.DescBuildId).Name;
                return string.Format(LanguageManager.GetInstance().GetText(config.DescKey), containerId);
            }
            return string.Empty;
        }
        public static string VirtualResourcesDesc(int resId)
        {
            return LanguageTool.GetText(string.Format("knapsack_desc_{0}", resId));
        }

        public static string ResourcesUnlockDetail(int level)
        {
            return string.Format(LanguageManager.GetInstance().GetText("knapsack_item_unlock"), level);
        }

        public static string ShipModelName(int shipId)
        {
            return string.Format("ship_{0}", shipId);
        }

        public static string ShipSpriteName(int shipId)
        {
            return string.Format("ship_{0}", shipId);
        }

        public static string ShipItemName(int shipId)
        {
            return LanguageManager.GetInstance().GetText(string.Format("ship_item_{0}", shipId));
        }

        public static string PercentAddFormat(int value)
        {
            // Shows a bonus as a total percentage, so 25 becomes "125%".
            return string.Format(Percentages, value + 100);
        }

        public static string PercentagesFormat(int value)
        {
            return string.Format(Percentages, value);
        }

        public static string PercentagesFormat(float value)
        {
            return string.Format(Percentages, value);
        }

        public static string LVFormat(int lv)
        {
            return string.Format("LV.{0}", lv);
        }

        public static string ActiveFormat(int panelType)
        {
            return string.Format("active_{0}", panelType);
        }

        public static string ShipDesc(int shipId)
        {
            return LanguageManager.GetInstance().GetText(string.Format("ship_detail_{0}", shipId));
        }

        public static string MallName(int mallId)
        {
            return LanguageManager.GetInstance().GetText(string.Format("mall_{0}", mallId));
        }

        public static string MallDesc(int mallId)
        {
            return LanguageManager.GetInstance().GetText(string.Format("mall_detail_{0}", mallId));
        }

        public static string DecorateFront(string content)
        {
            // Wraps content in [s]...[/s] tags that the text renderer reads.
            return string.Format("[s]{0}[/s]", content);
        }

        public static string VipFormat(int level)
        {
            return string.Format("VIP{0}", level);
        }



        public static string InvestCardFarmat(int goodType)
        {
            return string.Format("invest_card_{0}", goodType);
        }

        public static string InvestCardName(int goodType)
        {
            return LanguageManager.GetInstance().GetText(InvestCardFarmat(goodType));
        }

        public static string VipUnlockName(int func)
        {
            return LanguageManager.GetInstance().GetText(string.Format("vip_unlock_{0}", func));
        }

        public static string IslandName(int id)
        {
            return LanguageManager.GetInstance().GetText(string.Format("GloryIsland_{0}", id));
        }

        public static string RoleWorkName(int id)
        {
            return LanguageManager.GetInstance().GetText(string.Format("role_work_{0}", id));
        }

        public static string GetRoleUpgradeTxt(int roleId, int level)
        {
            return LanguageManager.GetInstance().GetText(string.Format("chat_{0}_{1}", roleId, level));
        }

        public static string FriendTypeName(int type)
        {
            return LanguageManager.GetInstance().GetText(string.Format("friend_type_{0}", type));
        }

        public static string ConstrCentreIdleTalk(int index)
        {
            return LanguageManager.GetInstance().GetText(string.Format("constr_centre_idle_talk_{0}", index));
        }

        public static string ConstrCentreWorkTalk(int index)
        {
            return LanguageManager.GetInstance().GetText(string.Format("constr_centre_work_talk_{0}", index));
        }

        #region New Desc __0000001

        /// <summary>
        ///     活动标题
        /// </summary>
        public static string ActiveTitle(int activeId)
        {
            return LanguageManager.GetInstance().GetText(string.Format("active_title_{0}", activeId));
        }

        /// <summary>
        /// Picks a reward sound from the item type: 101 gives "reward_coin" and 100003 gives
        /// "reward_exp". Types 102 and 100005 give an empty string, and every other type gives
        /// "reward_item".
        /// </summary>
        public static string GetAudioStr(KnapsackItem item)
        {
            string audioStr = string.Empty;
            switch (item.GetItemType())
            {
                case 101:
                    audioStr = "reward_coin";
                    break;
                case 102:
                    break;
                case 100003:
                    audioStr = "reward_exp";
                    break;
                case 100005:
                    break;
                default:
                    audioStr = "reward_item";
                    break;
            }
            return audioStr;
        }

        public static string FavorName(int lv)
        {
            return LanguageTool.GetText(string.Format("favor_lv_{0}", lv));
        }

        public static string GloryIslandName(int id)
        {
            return LanguageTool.GetText(string.Format("glory_island_{0}", id));
        }

        public static string TradeIslandName(int id)
        {
            return LanguageTool.GetText(string.Format("trade_island_{0}", id));
        }

        public static string RoleHeadFormat(int id)
        {
            return string.Format("head_{0}", id);
        }

        /// <summary>
        /// Uses the enum's integer value, so a TaskRequestType of 4 reads the key "task_4_desc".
        /// </summary>
        public static string TaskDesc(TaskRequestType type)
        {
            return LanguageTool.GetText(string.Format("task_{0}_desc", (int)type));
        }

        /// <summary>
        /// Holds the upload base once it is fetched. An empty value counts as not fetched, so a
        /// missing config entry is read again on every call.
        /// </summary>
        static string uploadFormat = string.Empty;
        public static string GetUploadUrl(string fileName)
        {
            if (string.IsNullOrEmpty(uploadFormat))
            {
                uploadFormat = GameConfigValuesManager.Instance.GetStrValue("playerIconUploadUrl");
            }
            return string.Format(GlobalFormat.Slash, uploadFormat, fileName);
        }

        /// <summary>
        /// Holds the download base the same way as uploadFormat.
        /// </summary>
        static string downloadFormat = string.Empty;
        public static string GetDownloadUrl(string fileName)
        {
            if (string.IsNullOrEmpty(downloadFormat))
            {
                downloadFormat = GameConfigValuesManager.Instance.GetStrValue("playerPhotoDownloadUrl");
            }
            // Unlike the upload URL, no separator is added, so the config value must already end
            // with one if a separator is needed.
            return string.Format("{0}{1}", downloadFormat, fileName);
        }

        #endregion
    }
}
