/*
 * Holds one main-task group read from a JSON config row: its ids, talk ids, reward, icon and title
 * key, plus the unit configs attached later through UpdateUnit. The rewardInfo and icon fields are
 * JSON text, so they are parsed a second time with JsonUtility.ToObjectFromJS. Title is looked up
 * through LanguageTool on each read.
 */
using System.Collections.Generic;
using Base;

namespace Base
{
    public class MainTaskConfig
    {
        public List<MainTaskUnitConfig> UnitList = new List<MainTaskUnitConfig>();
        public MainTaskConfig(JsonValue json)
        {
            ID = json.Get("groupId").GetInt();
            PreId = json.Get("preGroupId").GetInt();
            TalkId = json.Get("talkId").GetInt();
            EndTalkId = json.Get("endTalkId").GetInt();
            Reward = new RewardInfo();
            Reward.InitInfo(JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString()));
            Icon = new MainTaskIcon(JsonUtility.ToObjectFromJS(json.Get("icon").GetString()));
            title = json.Get("title").GetString();
        }

        public int ID { get; private set; }
        public int PreId { get; private set; }
        public int TalkId { get; private set; }
        public int EndTalkId { get; private set; }
        public RewardInfo Reward { get; private set; }
        public MainTaskIcon Icon { get; private set; }
        private string title;
        public string Title
        {
            get
            {
                return LanguageTool.GetText(title);
            }
        }

        public void UpdateUnit(List<MainTaskUnitConfig> unitList)
        {
            // Replaces the list reference, so later changes to the caller's list show up here.
            UnitList = unitList;
        }
    }

}
