/*
 * Holds one friend's profile on top of BasePlayerInfo. Its three constructors fill it from server
 * JSON, from a VisitInfo (taking the friend type from FriendManager's stored copy), or from
 * explicit values. Type holds the relationship as an int FriendType, and handleType holds a
 * separate HandleType taken from the JSON "type" field.
 */
using System;

namespace Base
{
    public class FriendInfo : BasePlayerInfo
    {
        protected HandleType handleType;
        public FriendInfo(JsonValue json)
        {
            GpId = json.Get("gpId").GetString();
            Name = json.Get("name").GetString();
            Icon = json.Get("icon").GetString();
            Level = json.Get("level").GetInt();
            // The relationship comes from "friendType". The differently named "type" field below
            // fills handleType instead.
            Type = json.Get("friendType").GetInt();
            Exp = json.Get("exp").GetInt();
            handleType = (HandleType)json.Get("type").GetInt();
        }

        public FriendInfo(VisitInfo visitInfo)
        {
            GpId = visitInfo.GpId;
            Name = visitInfo.Name;
            Icon = visitInfo.Icon;
            Level = visitInfo.Level;
            Exp = visitInfo.Exp;
            FriendInfo friend = FriendManager.Instance.GetFriendInfo(GpId);
            // A visited player who is not in FriendManager keeps Type at 0, and handleType keeps
            // its default here.
            if (friend != null)
            {
                Type = friend.Type;
            }
        }

        public FriendInfo(string gpId, string name, string icon, int level,FriendType type, int exp)
        {
            GpId = gpId;
            Name = name;
            Icon = icon;
            Level = level;
            Type = (int)type;
            Exp = exp;
            // Every value built this way is marked HandleType.Add.
            handleType = HandleType.Add;
        }
        public int Exp
        {
            get;
            protected set;
        }

        public int Type
        {
            get;
            private set;
        }

        public HandleType GetHandleType()
        {
            return handleType;
        }
    }
}
