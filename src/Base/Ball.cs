/*
 * A clickable ball on the map tied to one FriendBallInfo. Reset moves it and attaches a HUD tip
 * whose click sends socket command 21200 with the ball id. On success the currency reward is
 * processed, a tip with the sender's name is shown, and the ball removes itself. On failure with
 * status 1516, the ball is removed and a not-exists tip is shown. Any other status only shows an
 * error tip with the code.
 */
using UnityEngine;
using Base;

namespace Base
{
    public class Ball : LMonoBehaviour
    {
        SimObject simObj;
        private FriendBallInfo ballInfo;

        public Ball(LSharpBehavior behavior):base(behavior)
        {
            simObj = mBehavior.GetComponent<SimObject>();
        }

        public void Reset(Vector3 simPos, FriendBallInfo info)
        {
            // Position goes through the SimObject component fetched in the constructor.
            simObj.Position = simPos;
            ballInfo = info;

            HudItemController.Instance.Create(transform, HUDItemType.BallTip, OnBallClick);
        }

        private void OnBallClick()
        {
            // Clicks do nothing in visit mode.
            if (GlobalConfig.isVisitModel)
            {
                return;
            }

            SocketNetCommand command = new SocketNetCommand(mBehavior, (short)21200, GiveFlowerSuccess, GiveFlowerFail);
            command.AddField("id", ballInfo.ballId);
            SocketDelayManager.Instance.SendDelay(command, false);
        }

        /// <summary>
        /// 赠送成功
        /// </summary>
        /// <param name="json"></param>
        private void GiveFlowerSuccess(JsonValue json)
        {
            RewardManager.Instance.ProcessCurrency(json, transform);
            WeakTipController.Create(ballInfo.playerInfo.Name);
            DestroyMe();
        }

        /// <summary>
        /// 赠送失败
        /// </summary>
        /// <param name="json"></param>
        private void GiveFlowerFail(JsonValue json)
        {
            int sc = json.Get("sc").GetInt();
            if (sc == 1516)
            {
                DestroyMe();

                WeakTipController.Create(LanguageManager.GetInstance().GetText("ball_not_exsits") + ballInfo.playerInfo.Name);
            }else
            {
                WeakTipController.Create(LanguageManager.GetInstance().GetText("ball_error") + sc.ToString());
            }
        }

        /// <summary>
        /// Removes the HUD item, destroys the object at once, and deletes the ball's entry from
        /// BallManager.
        /// </summary>
        void DestroyMe()
        {
            HudItemController.Instance.RemoveHudItem(transform);
            Object.DestroyImmediate(gameObject);
            BallManager.Instance.RemoveBallInfo(ballInfo.ballId);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
