/*
 * Fills the tip over a role building. A finished role shows the trade_standby sprite, any other
 * state hides the tip, and the sprite is resized to its pixel size either way.
 */
using Base;
using UnityEngine;

namespace Base
{
    public class RoleBuildTip : BuildingTip
    {
        private const string ROLE_IDLE = "tip_role_idle";
        private const string ROLE_FINISH = "trade_standby";
        private UISprite stateSpr;

        public RoleBuildTip(LSharpBehavior behavior) : base(behavior)
        {
            stateSpr = mBehavior.GetSprite("RoleState");
        }

        public override void Show()
        {
            RoleBuildingData roleData = (RoleBuildingData)build.data;
            if (roleData.Current == RoleState.Finish) {
                stateSpr.spriteName = ROLE_FINISH;
            } else {
                Hide(false);
            }
            stateSpr.MakePixelPerfect();
        }
    }
}
