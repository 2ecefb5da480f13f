/*
 * Minimap marker for a glory island; Init sets its label to the name GlobalFormat gives for the
 * id.
 */
using UnityEngine;

namespace Base
{
    public class SmallMapGloryController : LMonoBehaviour
    {
        private UILabel nameLabel;

        public SmallMapGloryController(LSharpBehavior behavior) : base(behavior)
        {
            nameLabel = mBehavior.GetLabel("NameLabel");
        }

        public void Init(int id)
        {
            nameLabel.text = GlobalFormat.GloryIslandName(id);
        }
    }
}
