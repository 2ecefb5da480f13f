/*
 * Holds a visited player's profile read from server JSON, adding Exp and VipLevel to
 * BasePlayerInfo.
 */
namespace Base
{
    public class VisitInfo : BasePlayerInfo
    {
        public VisitInfo(JsonValue json)
        {
            GpId = json.Get("gpId").GetString();
            Name = json.Get("name").GetString();
            Icon = json.Get("icon").GetString();
            Level = json.Get("playLevel").GetInt();
            // If "playLevel" reads as 0, the level is taken from "playerLevel" instead.
            if (Level == 0)
            {
                Level = json.Get("playerLevel").GetInt();
            }
            Exp = json.Get("exp").GetInt();
            VipLevel = json.Get("vipLevel").GetInt();
        }
        public int Exp
        {
            get;
            protected set;
        }

        public int VipLevel
        {
            get;
            protected set;
        }
    }
}
