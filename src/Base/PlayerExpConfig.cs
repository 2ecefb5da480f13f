/*
 * Holds one experience-reward config row: its id, its exp threshold, and a reward parsed from
 * rewardInfo, which arrives as a JSON string and is decoded by JsonUtility.ToObjectFromJS.
 */
using System.Text;

namespace Base
{
    public class PlayerExpConfig
    {
        public PlayerExpConfig() { }
        public void Load(JsonValue json)
        {
            Id = json.Get("id").GetInt();
            Exp = json.Get("exp").GetInt();
            Reward = new RewardInfo();
            Reward.InitInfo(JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString()));
        }

        public int Id { get; private set; }
        public int Exp { get; private set; }
        public RewardInfo Reward { get; private set; }
    }
}
