/*
 * Displays one leaderboard row. Set passes a RankInfo to the icon, rank number, name and value
 * controllers, and clicking the icon opens chat options for that player. The value display reads
 * RankPanelController.Instance, so a rank panel must exist when Set is called.
 */
using UnityEngine;

namespace Base
{
    public class RankInfoController : LMonoBehaviour
    {
        private PlayerIconController iconCtrl;
        private RankNumController numCtrl;
        private UILabel nameLabel;
        private RankValueController valueCtrl;
        private RankInfo rankInfo;

        public RankInfoController(LSharpBehavior behavior) : base(behavior)
        {
            iconCtrl = PlayerIconController.Create(mBehavior.GetCtrl("IconAnchor"), OnIconClick);
            numCtrl = mBehavior.GetCtrl("RankNum").GetLSharp<RankNumController>();
            nameLabel = mBehavior.GetLabel("NameLabel");
            valueCtrl = mBehavior.GetCtrl("RankValue").GetLSharp<RankValueController>();
        }

        public void Set(RankInfo info)
        {
            rankInfo = info;

            iconCtrl.Set(rankInfo.GpID, rankInfo.Icon);
            numCtrl.Set(rankInfo.RankNum);
            nameLabel.text = rankInfo.Name;
            UIHelper.SetDarkGreenLabel(nameLabel);
            valueCtrl.Set(RankPanelController.Instance.CurRankType, rankInfo.Value);
        }

        private void OnIconClick()
        {
            // Clicking one's own row does nothing; the row's gpid is compared with the local
            // player's.
            if (rankInfo.GpID.Equals(PlayerInfo.GetInstance().GetGpId()))
            {
                return;
            }

            // The row supplies only gpid, name and icon, so the other ChatInfo arguments are 0 and
            // null.
            BasePlayerInfo playerInfo = new ChatInfo(rankInfo.GpID, rankInfo.Name, rankInfo.Icon, 0, null, null);
            ChatIconBtnController.Create(playerInfo, iconCtrl.transform.position);
        }
    }
}
