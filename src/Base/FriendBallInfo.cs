/*
 * Holds the data returned by a draw request: the player it concerns and the id of the drawn ball.
 */
namespace Base
{
    /// <summary>
    /// 抽奖请求返回的数据
    /// </summary>
    public class FriendBallInfo
    {
        /// <summary>
        /// 玩家信息
        /// </summary>
        public BasePlayerInfo playerInfo { get; protected set; }

        /// <summary>
        /// 抽中的球的ID
        /// </summary>
        public string ballId { get; protected set; }

        public FriendBallInfo(string gpId, string name, string icon, string id)
        {
            // Only the id, name and icon are filled; Level and IsSend keep their defaults.
            playerInfo = new BasePlayerInfo();
            playerInfo.GpId = gpId;
            playerInfo.Name = name;
            playerInfo.Icon = icon;
            ballId = id;
        }
    }
}
