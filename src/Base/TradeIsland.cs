/*
 * Ocean item for a trade island: OceanController gives it its id through Init, and a tap, after
 * the base handling, opens the trade island panel for that id.
 */
using UnityEngine;

namespace Base
{
    public class TradeIsland : OceanItem
    {
        private int id;
        public TradeIsland(LSharpBehavior behavior) : base(behavior)
        {
        }

        public void Init(int id)
        {
            this.id = id;
        }

        protected override void OnTap(Gesture gesture)
        {
            base.OnTap(gesture);
            TradeIslandPanelController.Create(id);
        }
    }
}
