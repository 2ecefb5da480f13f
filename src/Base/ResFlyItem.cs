/*
 * Resource icon with an effect object that can be switched on: Refresh picks the sprite for a
 * resource type, and SetDepth sets the draw order and shows or hides the effect.
 */
using UnityEngine;

namespace Base
{
    public class ResFlyItem : LMonoBehaviour
    {
        private UISprite resSpr;
        private GameObject effectObj;

        public ResFlyItem(LSharpBehavior behavior)
            : base(behavior)
        {
            resSpr = mBehavior.GetSprite("MidPanel_Res_Spr");
            effectObj = mBehavior.GetCtrl("MidPanel_Res_Effect");
        }

        public void Refresh(int resType)
        {
            resSpr.spriteName = GlobalFormat.KnapsackItemFormat(resType);
        }

        public void SetDepth(int depth, bool effect)
        {
            resSpr.depth = depth;
            effectObj.SetActive(effect);
        }
    }
}
