/*
 * A pirate placed on the ocean map that the player can send roles to attack. Create loads a prefab
 * chosen by whether the pirate belongs to this player and calls Init. Init removes a pirate that
 * fails IsSave; otherwise it positions it and, if roles are already assigned, starts a per-second
 * countdown to the end of the attack. A tap is routed by state: expired pirates are removed,
 * finished attacks claim the reward, running ones offer a paid skip and idle ones open the attack
 * panel. The skip offer is priced from the remaining time the countdown last stored.
 */
using System.Collections;
using UnityEngine;

namespace Base {
    public class ExplorePirate : OceanItem
    {
        #region definition
        private const string PREFAB_PATH = "ExplorePirate";
        private const string WORLD_PREFAB_PATH = "ExploreWorldPirate";

        public ExplorePirateInfo Info;

        private UIHitData hitData;
        private long remaingTime;

        #endregion

        public ExplorePirate(LSharpBehavior behavior) : base(behavior) {
            // Tapping the hit marker sends the player's ship to this pirate's position.
            hitData = new UIHitData(UIHitType.Pirate, 0, gameObject, delegate () {
                ShipMoveController.Instance.Move(transform.position);
            });
        }

        public static ExplorePirate Create(ExplorePirateInfo info) {
            GameObject gameObject = AssetBundleLoad.Instance.CreateGameObject(info.IsSelf ? PREFAB_PATH : WORLD_PREFAB_PATH);
            // Both prefabs register the behaviour under PREFAB_PATH.
            LSharpBehavior behavior = LSharpHelper.AddLSharp<LSharpBehavior>(gameObject, PREFAB_PATH, true);
            ExplorePirate expPirate = (ExplorePirate)behavior.GetController();
            expPirate.Init(info);
            return expPirate;
        }

        public void Init(ExplorePirateInfo info) {
            Info = info;

            if (!Info.IsSave()) {
                DestroyPirate();
                return;
            }

            SetPosition(info.Pos);
            Info = info;
            if (info.RoleList.Count > 0) {
                StartCoroutine(_CalcRemainingTime());
            }
        }

        /// <summary>
        /// Recomputes the remaining seconds from the end time once a second. Because the wait
        /// follows the check, the end is noticed up to a second late; with the end at 100 and the
        /// clock at 97.5, two more passes run. At zero or below the effect is cleared and the hit
        /// marker is shown.
        /// </summary>
        IEnumerator _CalcRemainingTime() {
            PlayEffect("crusade");
            do {
                remaingTime = Info.CrusadeEndTime - GameManager.GetInstance().GetCurrentTime();
                yield return new WaitForSeconds(1);
            } while (remaingTime > 0);
            PlayEffect(string.Empty);
            EventNotificationCenter.GetInstance().Broadcast("ui_hit_event", hitData, true);
        }

        protected override void OnTap(Gesture gesture) {
            base.OnTap(gesture);

            PlayClickAnim();

            if (!Info.IsSave()) {
                WeakTipController.Create(LanguageTool.GetText("pirate_time_out"));
                DestroyPirate();
                return;
            }
            //正在打劫
            if (Info.RoleList.Count > 0) {
                if (GameManager.GetInstance().GetCurrentTime() < Info.CrusadeEndTime){
                    // The skip is offered for remaingTime seconds and claims the reward if it is
                    // bought.
                    BuyPanelController.CreateDiamondTime(LanguageTool.GetText("explore_crusade_clear_cd"), TimeCostType.PirateCD, (int)remaingTime, GetReward);
                    return;
                }
                GetReward();
                return;
            }
            ExplorePirateController.Create(this);
            // The reference comparison matches only this exact info object, so the explore event
            // is closed only when it points at this pirate.
            if (!WorldMapManager.Instance.Explore.IsNull && WorldMapManager.Instance.Explore.Type == ExploreType.Pirate && (object)Info == (object)WorldMapManager.Instance.Explore.PirateInfo) {
                WorldMapManager.Instance.ExploreEvent(null, false);
            }
        }

        public void DestroyPirate() {
            WorldMapManager.Instance.DeletePirate(Info);
            Object.Destroy(gameObject);
        }

        private void GetReward() {
            WorldMapManager.Instance.GetPirateReward(this, delegate () {
                // After a successful claim the hit marker is hidden again.
                EventNotificationCenter.GetInstance().Broadcast("ui_hit_event", hitData, false);
            },
            OnError);
        }

        private void OnError(int err) {
            // Error 2210 also removes the pirate, 2212 only shows a tip, and any other code does
            // nothing here.
            if (err == 2210) {
                WeakTipController.Create(LanguageTool.GetText("pirate_time_out"));
                DestroyPirate();
            }
            else if(err == 2212) {
                WeakTipController.Create(LanguageTool.GetText("explore_pirate_not_finish"));
            }
        }

        public void StartCrusade() {
            StartCoroutine(_CalcRemainingTime());
        }
    }
}
