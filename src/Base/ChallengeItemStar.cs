/*
 * Animates one earned star. The first position tween moves it to a fixed slot chosen by its index.
 * After that a follow effect spawns, the second tween flies the star to the reward sprite and the
 * optional callback runs. When the second tween ends, the object destroys itself.
 */
using System.Collections.Generic;
using Base;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// 评价 星级
    /// </summary>
    public class ChallengeItemStar : LMonoBehaviour
    {
        private const float DELAY = 0.25f;

        private static List<Vector3> posList = new List<Vector3>()
        {
            new Vector3(-83f, -8),//第一个
            new Vector3(-40f, -65),
            new Vector3(10f, -85)
        };

        TweenPosition tween1;
        TweenPosition tween2;

        public ChallengeItemStar(LSharpBehavior behavior)
            : base(behavior)
        {
            List<TweenPosition> tweenList = new List<TweenPosition>();
            gameObject.GetComponents<TweenPosition>(tweenList);

            // Expects exactly two TweenPosition components. The one in tween group 1 is the move
            // to the slot, and the other is the flight to the reward sprite.
            for (int i = 0; i < 2; i++)
            {
                if (tweenList[i].tweenGroup == 1)
                {
                    tween1 = tweenList[i];
                }
                else
                {
                    tween2 = tweenList[i];
                }
            }
        }

        //播放动画
        public void Play(int index, SystemDelegate.VoidDelegate onComplete)
        {
            tween1.to = posList[index];
            // Stars are staggered by 0.25 seconds per index, so index 2 starts after 0.5. The
            // index must be 0 to 2 to fit posList.
            tween1.delay = index * DELAY;
            tween2.from = posList[index];
            // The target is converted into the parent's local space because the tween moves the
            // local position.
            tween2.to = transform.parent.InverseTransformPoint(AirShipPanelController.Instance.RewardSpr.transform.position);

            tween1.SetOnFinished(() =>
                {
                    string path = "shouqu_gensui_effect";
                    EffectHelper.Create(path, transform, 0);

                    tween2.PlayForward();

                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });

            tween1.PlayForward();

            TweenScale tweener = gameObject.GetComponentInChildren<TweenScale>();
            tweener.delay = index * DELAY;
            tweener.PlayForward();

            tween2.SetOnFinished(() =>
                {
                    GameObject.Destroy(gameObject);
                });
        }
    }
}
