/*
 * Fixed entry for one leaderboard row: the rank position is passed in, and the other fields are
 * read from the "gpid", "name", "value" and "icon" keys of a JSON object.
 */
namespace Base
{
    public class RankInfo
    {
        public RankInfo(int rank, JsonValue json)
        {
            RankNum = rank;
            GpID = json.Get("gpid").GetString();
            Name = json.Get("name").GetString();
            Value = json.Get("value").GetInt();
            Icon = json.Get("icon").GetString();
        }

        public int RankNum { get; private set; }

        public string GpID { get; private set; }

        public string Name { get; private set; }

        public int Value { get; private set; }

        public string Icon { get; private set; }
    }
}
