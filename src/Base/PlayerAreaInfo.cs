/*
 * Records a player uid and whether the given JSON list of area ids contains the session's last
 * area id; IsSameArea stays false when nothing matches or the list is empty.
 */
using System;

namespace Base
{
    public class PlayerAreaInfo
    {
        public PlayerAreaInfo() { }
        public void Load(string uid, JsonValue json)
        {
            UID = uid;
            for (int i = 0, length = json.GetLength(); i < length; i++)
            {
                if (json.Get(i).GetInt() == SessionManager.GetInstance().GetLastAreaId())
                {
                    IsSameArea = true;
                    break;
                }
            }
        }
        public String UID { get; private set; }
        public Boolean IsSameArea { get; private set; }
    }
}
