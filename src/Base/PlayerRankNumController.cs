/*
 * Rank number display for the player's own entry; it swaps in an "out of rank" label for ranks
 * past 100.
 */
using UnityEngine;

namespace Base
{
    public class PlayerRankNumController : RankNumController
    {
        protected UILabel outOfRank;

        public PlayerRankNumController(LSharpBehavior behavior) : base(behavior)
        {
            outOfRank = mBehavior.GetLabel("OutOfRank");
            outOfRank.text = LanguageTool.GetText(LanguageRankKeys.out_of_rank);
        }

        public override void Set(int value)
        {
            // A rank of 101 or more shows only the out-of-rank text and hides the inherited icon
            // and number. A rank of 100 or less hides the text and lets the base class draw the
            // rank.
            if (value > 100)
            {
                outOfRank.gameObject.SetActive(true);
                numIcon.gameObject.SetActive(false);
                numLabel.gameObject.SetActive(false);
            }
            else
            {
                outOfRank.gameObject.SetActive(false);
                base.Set(value);
            }
        }
    }
}
