/*
 * Data holders for Facebook entries. The shared base keeps a name and an image URL with protected
 * setters, so entries are built through each class's static Create method, which sets the fields
 * in an object initializer. A friend also carries its Facebook uid, and an invite carries its
 * token.
 */
namespace Base
{
    /// <summary>
    /// Facebook基础信息
    /// </summary>
    public abstract class FacebookBaseInfo
    {
        protected FacebookBaseInfo()
        {}

        public string ImageUrl { get; protected set; }

        public string Name { get; protected set; }
    }

    /// <summary>
    /// Facebook好友信息
    /// </summary>
    public class FacebookFriendInfo : FacebookBaseInfo
    {
        public FacebookFriendInfo()
        { }

        public string Uid { get; protected set; }
    
        /// <summary>
        /// Publicly settable because FacebookManager fills it in later, when a server lookup finds
        /// a game account in the same area.
        /// </summary>
        public string LoginID { get; set; }

        public static FacebookFriendInfo Create(string name, string imageUrl, string uid)
        {
            return new FacebookFriendInfo()
            {
                Name = name,
                ImageUrl = imageUrl,
                Uid = uid
            };
        }
    }

    /// <summary>
    /// 邀请通知信息
    /// </summary>
    public class FacebookInviteInfo : FacebookBaseInfo
    {
        public FacebookInviteInfo()
        { }

        public string Token { get; protected set; }

        public static FacebookInviteInfo Create(string name, string imageUrl, string token)
        {
            return new FacebookInviteInfo()
            {
                Name = name,
                ImageUrl = imageUrl,
                Token = token
            };
        }
    }
}
