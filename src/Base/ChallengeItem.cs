/*
 * Shows one challenge slot: a head icon, a background that is blue when complete and red
 * otherwise, three star sprites and, while the challenge runs, an elapsed-time label. Refresh
 * stores the index and data. For a started, unfinished challenge it also starts a time task with
 * RefreshTime. RefreshTime recomputes the elapsed time and the stars still reachable through
 * ChallengeManager, using Index as the config id. PlayStarAnim spawns one flying star per earned
 * star, and CenterOn springs the enclosing scroll view to this item.
 */
using System;
using Base;
using UnityEngine;


namespace Base
{
    /// <summary>
    /// 挑战物品
    /// </summary>
    public class ChallengeItem : LMonoBehaviour
    {
        private const string GUI_PATH = "ChallengeItem";

        private UISprite spr;

        private UISprite headSpr;
        private GameObject countDownObj;
        private UILabel timeLabel;
        private GameObject starParent;
        private UISprite[] starSprs;
        private GameObject starItem;

        public int Index { get; private set; }
        private AirShipBuildingData.ChallengeData challengeData;

        public ChallengeItem(LSharpBehavior behavior)
            : base(behavior)
        {
            spr = behavior.GetComponent<UISprite>();
            headSpr = behavior.GetSprite("Head");

            countDownObj = behavior.GetCtrl("CountDown");
            countDownObj.SetActive(false);
            timeLabel = behavior.GetLabel("TimeLabel");
            starParent = mBehavior.GetCtrl("Star");
            // There are exactly three star slots, named Star_Blue1 to Star_Blue3, and they start
            // half transparent.
            starSprs = new UISprite[3];
            for (int i = 0; i < 3; i++)
            {
                starSprs[i] = mBehavior.GetSprite(string.Format("Star_Blue{0}", i + 1));
                starSprs[i].alpha = 0.5f;
            }

            starItem = behavior.GetCtrl("StarItem");
        }

        public static ChallengeItem Create(GameObject parent, int index, AirShipBuildingData.ChallengeData data)
        {
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(go, parent);

            ChallengeItem ctr = LSharpHelper.GetLSharp<ChallengeItem>(go);
            ctr.Refresh(index, data);
            return ctr;
        }

        /// <summary>
        /// 星级
        /// </summary>
        public int StarLevel { get { return challengeData.StarLevel; } }

        public void PlayAnim()
        {
            GetComponent<TweenAlpha>().PlayForward();
            GetComponent<TweenScale>().PlayForward(); 
        }

        public void PlayStarAnim()
        {
            //层级
            UIPanel clildPanel = gameObject.GetComponentInChildren<UIPanel>(true);
            UIPanel parentPanel = gameObject.GetComponentInParent<UIPanel>();

            // The child panel's depth and sorting order are offset by the parent panel's values.
            // The offsets are added, so each call raises them again.
            clildPanel.depth += parentPanel.depth;
            clildPanel.sortingOrder += parentPanel.sortingOrder;

            for (int i = 0; i < StarLevel; i++ )
            {
                GameObject go = NGUITools.AddChild(starSprs[i].gameObject, starItem);
                go.SetActive(true);

                // Only the first star gets the reward-sprite animation callback, so that callback
                // runs once per call.
                if (i == 0)
                {
                    LSharpHelper.GetLSharp<ChallengeItemStar>(go).Play(i, AirShipPanelController.Instance.RewardSprAnim);
                }
                else
                {
                    LSharpHelper.GetLSharp<ChallengeItemStar>(go).Play(i, null);
                }
            }
        }

        public void Refresh(int index, AirShipBuildingData.ChallengeData data)
        {
            Index = index;
            challengeData = data;

            // With no data only the background is set; the head, stars and timer are left
            // unchanged.
            if (data == null)
            {
                spr.spriteName = "bg_head_red";
            }
            else
            {
                countDownObj.gameObject.SetActive(!data.IsComplete);

                headSpr.spriteName = data.HeadID.ToString();
                if (data.IsComplete)
                {
                    // Completed items move the stars to a fixed offset and show the earned ones
                    // fully opaque. For example, StarLevel 2 gives alphas 1, 1, 0.
                    starParent.transform.localPosition = new Vector3(3f, -34f);
                    for (int i = 0; i < starSprs.Length; i++ )
                    {
                        starSprs[i].alpha = i < StarLevel ? 1 : 0;
                    }
                }
                else
                {
                    starParent.transform.localPosition = Vector3.zero;
                    // With a StartTime of 0 or less, no timer is started and the time label keeps
                    // its text.
                    if (data.StartTime > 0)
                    {
                        RefreshTime();
                        CreateTimeTask(0, 1, RefreshTime).Start();
                    }
                }

                spr.spriteName = challengeData.IsComplete ? "bg_head_blue" : "bg_head_red";
            }
        }

        private bool RefreshTime()
        {
            if (challengeData == null)
            {
                return false;
            }

            // Elapsed time is the current time minus StartTime. The same value picks the star
            // still reachable, which is shown at half alpha; for example, star 2 gives 0.5, 0.5,
            // 0.
            timeLabel.text = Timer.GetFormatTime(GameManager.GetInstance().GetCurrentTime() - challengeData.StartTime, false);
            int star = ChallengeManager.Instance.GetStar(Index, GameManager.GetInstance().GetCurrentTime() - challengeData.StartTime);
            for (int i = 0; i < starSprs.Length; i++)
            {
                starSprs[i].alpha = i < star ? 0.5f : 0;
            }

            // The result is handed back to the time task. It is true while the challenge is
            // unfinished and false once it completes or when the data is null.
            return !challengeData.IsComplete;
        }

        public SpringPanel CenterOn(Vector3 offsetAdd)
        {
            UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);

            if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
            {
                UIScrollView so = panel.GetComponent<UIScrollView>();

                // The offset we need is the center of the scroll view relative to the child
                Vector3 co = -panel.cachedTransform.InverseTransformPoint(transform.position);

                // Restrict the scroll view in the needed direction.
                if (!so.canMoveHorizontally) co.x = panel.cachedTransform.localPosition.x;
                if (!so.canMoveVertically) co.y = panel.cachedTransform.localPosition.y;

                // Spring the panel to this calculated position
                return SpringPanel.Begin(panel.cachedGameObject, co + offsetAdd, 6.0f);  //滚动
            }
            // Returns null when no clipped panel is found, so callers check the result before
            // using the SpringPanel.
            return null;
        }
    }
}
