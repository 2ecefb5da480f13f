/*
 * Fills an experience reward panel with three things: a title saying how much experience is still
 * needed, a grid of the reward items passed to Create, and a grid of buildings and resources that
 * open between the current level and the next. The constructor sets up the labels and calls Init.
 * Init fills buildPerformList, idToNum, resList and sumReward, and only then are both grids
 * resized from those collections. The item callbacks index into those same lists. Create leaves
 * the open type and reward in static fields, and Init reads them from there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Basic;

namespace Base
{
    public class ExpRewardController : LMonoBehaviour
    {
        const string GUI_PATH = "ExpRewardPanel";

        /// <summary>
        /// Set by each new panel and cleared in OnDestroy, so it refers to the panel built most
        /// recently.
        /// </summary>
        public static ExpRewardController Instance;
        UILabel TitleLabel;
        UILabel ButtomTitle;
        UIGridEx rewardGrid;
        UIGridEx openGrid;

        /// <summary>
        /// Perform ids for the open grid. Newly opened buildings come first, then buildings whose
        /// limit changed, and oldIndex marks where the first group ends.
        /// </summary>
        private List<int> buildPerformList = new List<int>();
        /// <summary>
        /// Maps a perform id to the summed change in its building limit, as shown on the cell.
        /// </summary>
        private Dictionary<int, int> idToNum = new Dictionary<int, int>();
        private List<int> resList = new List<int>();
        private RewardInfo sumReward = new RewardInfo();

        private int oldIndex;//红色新标识下标

        public ExpRewardController(LSharpBehavior lsb)
            : base(lsb)
        {
            Instance = this;
            TitleLabel = mBehavior.GetLabel("Title");
            UIHelper.SetDarkGreenLabel(TitleLabel);

            ButtomTitle = mBehavior.GetLabel("Title_buttom");
            UIHelper.SetBrownLabel(ButtomTitle);

            UILabel label = mBehavior.GetLabel("btn_confirmLabel");
            label.text = LanguageTool.GetText("exp_reward_confirm");
            UIHelper.SetGreenBtnLabel(label);

            Init();

            rewardGrid = mBehavior.GetChildComponent<UIGridEx>("RewardGrid");
            rewardGrid.onInitializeItem = OnInitializeRewardItem;
            rewardGrid.Resize(sumReward.GetItems().Count, false, false);

            openGrid = mBehavior.GetChildComponent<UIGridEx>("OpenGrid");
            openGrid.onInitializeItem = OnInitializeOpenItem;
            openGrid.Resize(buildPerformList.Count + resList.Count, true, false);
        }
        /// <summary>
        /// Static, so it keeps whatever the last Create call stored until Create is called again.
        /// </summary>
        private static RewardInfo curreward = new RewardInfo();
        public static ExpRewardController Create(ExpRewardType OpenType, RewardInfo reward)
        {
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            type = OpenType;
            curreward = reward;
            return obj.GetLSharp<ExpRewardController>();
        }

        private static ExpRewardType type;
        public void Init()
        {
            int curExp = KnapsackManager.Instance.GetExp();            //当前玩家Exp
            int overExp = -1;                                         //到下一级所需经验
            List<PlayerExpConfig> list1 = PlayerExpRewardManager.Instance.GetCurRewardList(curExp);
            if (list1.Count != 0)                                     //查看是否有到当前经验值的奖励
            {
                // For example, with 120 experience and a first listed reward at 200, the title
                // shows 80.
                overExp = list1[0].Exp - curExp;                      //到下一级奖励所需经验
                TitleLabel.text = string.Format(LanguageManager.GetInstance().GetText("exp_reward_title"), overExp);
            }
            else                                                       //没有到奖励经验
            {
                int curLevel = PlayerLevelManager.Instance.currentLevel;        //玩家当前等级                    
                // At the highest level the highest level's own config is used instead of going
                // past it.
                int nextLevel = (curLevel == PlayerLevelManager.Instance.MAX_LEVEL) ? PlayerLevelManager.Instance.MAX_LEVEL : (curLevel + 1); //下一级
                overExp = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(nextLevel).Exp - curExp;
                TitleLabel.text = string.Format(LanguageManager.GetInstance().GetText("exp_level_reward_title"), overExp);
            }

            // For the Reward open type, the title set above is replaced, so the
            // remaining-experience text only shows for other types.
            if (type == ExpRewardType.Reward)
            {
                TitleLabel.text = LanguageManager.GetInstance().GetText("exp_get_reward_title");
            }

            ButtomTitle.text = string.Format(LanguageManager.GetInstance().GetText("exp_reward_buttom"), PlayerLevelManager.Instance.currentLevel + 1);

            // Compares the current level with the next one, capped at MAX_LEVEL. At the cap both
            // levels are the same, so no resource passes the range test in RefreshNew, and a
            // building shows only if its limit differs between the same level's dictionary and its
            // limit lookup.
            int nextLevle = (PlayerLevelManager.Instance.currentLevel + 1 >= PlayerLevelManager.Instance.MAX_LEVEL) ? PlayerLevelManager.Instance.MAX_LEVEL : (PlayerLevelManager.Instance.currentLevel + 1);
            RefreshNew(PlayerLevelManager.Instance.currentLevel, nextLevle);
            RefreshReward(curreward);
        }

        /// <summary>
        /// Appends every item of rewardList to sumReward. It is called once from Init, before
        /// rewardGrid is sized from sumReward.
        /// </summary>
        public void RefreshReward(RewardInfo rewardList)
        {
            for (int index = 0; index < rewardList.GetItems().Count; index++)
            {
                sumReward.AddItem(rewardList.GetItems()[index]);
            }
        }

        /// <summary>
        /// The cell at index shows the reward item at the same index in sumReward, with its count
        /// written as "X" followed by the number.
        /// </summary>
        void OnInitializeRewardItem(GameObject obj, int index)
        {
            obj.GetLSharp<KnapsackItemController>().format = "X{0}";
            obj.GetLSharp<KnapsackItemController>().Refresh(sumReward.GetItems()[index], false);
        }

        void OnInitializeOpenItem(GameObject obj, int index)
        {
            // Building cells come before resource cells. With 3 buildings and 2 resources, indices
            // 0 to 2 read buildPerformList and indices 3 and 4 read resList[0] and resList[1].
            if (index < buildPerformList.Count)
            {
                int performId = buildPerformList[index];
                // Passing index < oldIndex lights the new marker only on the buildings that had no
                // limit at the previous level.
                obj.GetLSharp<ExpUnlockItem>().SetBuild(performId, idToNum[performId], index < oldIndex);
            }

            else
            {
                int resId = resList[index - buildPerformList.Count];
                obj.GetLSharp<ExpUnlockItem>().SetRes(resId);
            }
        }

        /// <summary>
        /// Works out what changes between the building limits of preLevel and curLevel, and which
        /// resources open in that range.
        /// </summary>
        private void RefreshNew(int preLevel, int curLevel)
        {
            Dictionary<int, int> list = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(curLevel).GetOpenBuildDic();
            PlayerLevelConfig config = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(preLevel);

            List<int> prePerformList = new List<int>();
            List<int> curPerformList = new List<int>();

            //添加建筑
            foreach (int curbuilidId in list.Keys)
            {
                // For example, a limit of 1 at the previous level and 3 now gives a difference of
                // 2, so the building goes in the changed group with 2. A previous limit of 0 puts
                // it in the newly-opened group.
                int preNum = config.GetBuildLimitCountById(curbuilidId);
                int curNum = list[curbuilidId];
                int resDvalue = curNum - preNum;
                // Only buildings whose limit actually changed get a cell.
                if (resDvalue == 0)
                {
                    continue;
                }
                BuildingConfig bc = BuildingManager.Instance.GetBuildingConfigByID(curbuilidId);
                if (preNum == 0)
                {
                    AddBuildNum(prePerformList, bc.PerformId, resDvalue);
                }
                else
                {
                    AddBuildNum(curPerformList, bc.PerformId, resDvalue);
                }
            }
            buildPerformList.AddRange(prePerformList);
            oldIndex = prePerformList.Count;
            // Appended after the newly opened buildings and after oldIndex is recorded, so the
            // index split stays correct.
            buildPerformList.AddRange(curPerformList);

            //添加资源
            for (int i = 0; i < ResourcesManager.Instance.GetResourcesIdList().Count; i++)
            {
                int resId = ResourcesManager.Instance.GetResourcesIdList()[i];
                int openlev = ResourcesManager.Instance.GetResourcesConfigById(resId).OpenLevel;
                // Opens within (preLevel, curLevel]. Going from level 4 to level 5, a resource
                // that opens at level 5 is listed and one that opens at level 4 is not.
                if (preLevel < openlev && openlev <= curLevel)
                {
                    resList.Add(resId);
                }
            }


        }

        /// <summary>
        /// Keys by perform id, so several building ids that share a perform id merge into one cell
        /// with their differences added together. Because idToNum is shared by both groups, a
        /// perform id that appears in both shows the combined count in each cell.
        /// </summary>
        private void AddBuildNum(List<int> list, int performId, int num)
        {
            if (!list.Contains(performId))
            {
                list.Add(performId);
            }

            if (!idToNum.ContainsKey(performId))
            {
                idToNum.Add(performId, 0);
            }
            idToNum[performId] += num;
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }
    }
}
