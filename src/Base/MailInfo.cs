/*
 * Builds a mail record from a server JSON object: its title, description, begin and end times,
 * gift ID and reward entries. Every entry in rewardInfo becomes a MailRewardInfo. Entries whose
 * raw type KnapsackManager reports as a building are also collected in a separate list. The raw
 * entries are then rewrapped into a new object to produce the RewardInfo used when claiming.
 * MailRewardInfo keeps each entry's count, whether it is a building, and the type converted by
 * KnapsackManager.GetTrueType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class MailInfo : BasePlayerInfo
    {
        public bool IsNew;

        public MailInfo(JsonValue json)
        {
            Name = json.Get("title").GetString();
            rewardList = new List<MailRewardInfo>();
            // {"title": "黑科技最终测试。测试内容2。 测试活动id：7", "serverTime": "10000000", "rewardInfo": [{"quality": 3, "num": 1000, "type": 3}, {"quality": 3, "num": 100, "type": 4}, {"quality": 3, "num": 10, "type": 5}, {"quality": 3, "num": 1, "type": 6}], "desc": "测试内容2。 测试活动id：7", "begin": 1435861200, "end": 1435964400}
            {
                // Copy of the raw reward entries. It is rewrapped below under the rewardInfo key
                // so RuleInfo can parse it.
                JsonValue newReward = JsonValue.Array();
                JsonValue mailReward = json.Get("rewardInfo");
                for (int i = 0; i < mailReward.GetLength(); i++)
                {
                    rewardList.Add(new MailRewardInfo(mailReward.Get(i)));
                }
                buildrewardList = new List<MailRewardInfo>();
                for (int i = 0; i < mailReward.GetLength(); i++)
                {                    
                    // The building check uses the raw type from the JSON, before any GetTrueType
                    // conversion.
                    if (KnapsackManager.IsBuilding(mailReward.Get(i).Get("type").GetInt()))
                    {
                        buildrewardList.Add(new MailRewardInfo(mailReward.Get(i)));

                    }
                    newReward.Add(mailReward.Get(i));          
                }
                
                JsonValue rewardInfo = new JsonValue();
                rewardInfo.Add("rewardInfo", newReward);
                normalreward = RuleInfo<RewardInfo>.Create(rewardInfo);
            }
            
            Content = json.Get("desc").GetString();
            // begin and end are read as longs and passed straight to Timer.ConvertIntDateTime; in
            // the sample they are ten-digit values.
            Time = Timer.ConvertIntDateTime(json.Get("begin").GetLong());
            EndTime = Timer.ConvertIntDateTime(json.Get("end").GetLong());
            // This ID is what MailInfoController passes to GiftManager when the reward is claimed.
            Id = json.Get("giftId").GetString();
        }

        public string Content { get; private set; }
        public List<MailRewardInfo> rewardList { get; private set; }
        public List<MailRewardInfo> buildrewardList { get; private set; }
        public RewardInfo normalreward { get; private set; }
        public DateTime Time { get; private set; }
        public DateTime EndTime { get; private set; }
        public string Id { get; private set; }
    }


    public class MailRewardInfo
    {
        public MailRewardInfo(JsonValue json)
        {
            Num = json.Get("num").GetInt();
            Type = json.Get("type").GetInt();
            // IsBuilding is decided from the raw type before Type is overwritten with the
            // converted one, so these two lines must stay in this order.
            IsBuilding = KnapsackManager.IsBuilding(Type);
            Type = KnapsackManager.GetTrueType(Type);
        }

        public int Num { get; private set; }
        public int Type { get; private set; }
        public bool IsBuilding { get; private set; }

    }
}
