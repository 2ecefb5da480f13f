/*
 * Drives the airship building: it creates the AirShipBuildingData that holds the building's state,
 * routes taps by that state, and wraps each server request (challenge data, box loading, delivery,
 * restart, help and rewards) in a SocketNetCommand whose callbacks update that same data. Handlers
 * reach the data by casting build.data, so OnAwake must have attached an AirShipBuildingData
 * before any tap or reply arrives. Each callback captures the building, challenge and box ids at
 * send time, so a reply is applied to the entry it was sent for. flyTime is read from game config
 * each time an AirShipBuilding is constructed.
 */
using UnityEngine;

namespace Base
{
    public class AirShipBuilding : BuildingDefinition
    {
        /// <summary>
        /// Static, so one value is shared by all airships and overwritten by every constructor
        /// call.
        /// </summary>
        public static int flyTime;

        public AirShipBuilding(LSharpBehavior behavior) : base(behavior)
        {
            typeId = 13;
            flyTime = GameConfigValuesManager.Instance.GetIntValue("AirShipFlyTime");
        }

        public override BuildingData OnAwake(Building build, BuildingInfo info)
        {
            return new AirShipBuildingData(build, info);
        }

        public override void OnStart(Building build)
        {
            base.OnStart(build);
            ((AirShipBuildingData)build.data).OnStart();
        }

        public override void OnTap(Building build)
        {
            base.OnTap(build);
            AirShipBuildingData data = (AirShipBuildingData)build.data;
            // Only Idle and Finish react to a tap. Idle plays the click animation and opens the
            // airship panel; Finish asks the server for the normal reward of the current
            // challenge; any other state gets only the base tap handling.
            switch (data.Current)
            {
                case AirShipState.Idle:
                    build.PlayClickAnimation(null);
                    AirShipPanelController.Create((AirShipBuildingData)build.data);
                    break;
                case AirShipState.Finish:
                    SendGetNormalReward(build, data.CurrentChallenge);
                    break;
                default:
                    break;
            }
        }

        public override void OnVisitTap(Building build)
        {
            base.OnVisitTap(build);
            build.PlayClickAnimation(null);
            // When the visited base is an NPC's, the click animation still plays but no visit
            // panel opens.
            if (FriendManager.Instance.IsVisitNpc() == false)
            {
                AirShipVisitPanelController.Create((AirShipBuildingData)build.data);
            }
        }

        public override BuildingEffect BindingEffect(Building build)
        {
            return new AirShipEffect(build);
        }

        /// <summary>
        /// Sends the chosen pos and roleId for one challenge. On success OnGetDataSuccess loads the
        /// returned challenge into the data; on failure GetDataFail acts on the status code.
        /// </summary>
        public void SendChallengeData(Building build, int challengeId, int pos, int roleId)
        {
            SocketNetCommand command = new SocketNetCommand(21452, (JsonValue json) => { OnGetDataSuccess(build, challengeId, json); },(json)=> { GetDataFail(build, challengeId, json); });
            command.AddField("buildId", build.ID);
            command.AddField("barrierId", challengeId);
            command.AddField("pos", pos);
            command.AddField("headId", roleId);
            SocketManager.GetInstance().Send(command);
        }

        void OnGetDataSuccess(Building build, int challengeId, JsonValue json)
        {
            // The reply carries the building's whole challenge list and the last element is loaded
            // under challengeId; for a list of three entries, index 2 is used.
            JsonValue challsJson = json.Get("changeBuilding").Get("info").Get("challenge");
            JsonValue challengeJson = challsJson.Get(challsJson.GetLength() - 1);
            ((AirShipBuildingData)build.data).Load(challengeId, challengeJson);
        }

        void GetDataFail(Building build, int challengeId, JsonValue json)
        {
            int sc = json.Get("sc").GetInt();
            // For status 2101 the challenge goes through DeliverGoods with star level 0, the same
            // call a successful delivery makes. 2102 is only logged, and any other code is
            // ignored.
            if (sc == 2101)
            {
                ((AirShipBuildingData)build.data).DeliverGoods(challengeId, 0);
            }
            else if (sc == 2102)
            {
                BJDebug.LogCR(this, "challengeId error:"+challengeId);
            }
        }

        /// <summary>
        /// Passing an empty friendID keeps the visitor field out of the request.
        /// </summary>
        public void SendLoadingBox(Building build, int challengeId, int boxId)
        {
            SendLoadingBox(build, challengeId, boxId, string.Empty);
        }

        public void SendLoadingBox(Building build, int challengeId, int boxId, string friendID)
        {
            SocketNetCommand command = new SocketNetCommand(21453, (JsonValue json) => { LoadBoxSuccess(build, challengeId, boxId, json); }, (json) => { LoadBoxFail(build, challengeId, boxId, json); });
            command.AddField("buildId", build.ID);
            command.AddField("barrierId", challengeId);
            command.AddField("orderId", boxId);
            // visiterGpId is added only when a non-empty friendID is given.
            if (!string.IsNullOrEmpty(friendID))
            {
                command.AddField("visiterGpId", friendID);
            }
            SocketManager.GetInstance().Send(command);
        }

        /// <summary>
        /// The box is marked complete with the flag false before the reply's currency is applied
        /// and the task system is notified.
        /// </summary>
        void LoadBoxSuccess(Building build, int challengeId, int boxId, JsonValue json)
        {
            ((AirShipBuildingData)build.data).CompleteBox(challengeId, boxId, false);

            RewardManager.Instance.ProcessCurrency(json);

            TaskEventManager.Instance.OnLoadingBox();
        }

        void LoadBoxFail(Building build, int challengeId, int boxId, JsonValue json)
        {
            int sc = json.Get("sc").GetInt();
            // 2104 is only logged. For 2103 the player is told the box is already complete, and
            // the local data is brought in line by completing it with the flag true rather than
            // the false used on success.
            if (sc == 2104)
            {
                BJDebug.LogCR(string.Format("Don't find box.challengeId:{0},boxId{1}", challengeId, boxId));
            }
            else if (sc == 2103)
            {
                ConfirmDlg.CreateInfo(LanguageTool.GetText("err_airship_box_complete"));
                ((AirShipBuildingData)build.data).CompleteBox(challengeId, boxId, true);
            }
        }

        public void SendDeliverGoods(Building build, int challengeId)
        {
            SocketNetCommand command = new SocketNetCommand(21454, (JsonValue json) => { CompleteSuccess(build, challengeId, json); },(json)=> { CompleteFail(build, challengeId, json); });
            command.AddField("buildId", build.ID);
            command.AddField("barrierId", challengeId);
            SocketManager.GetInstance().Send(command);
        }

        void CompleteSuccess(Building build, int challengeId, JsonValue json)
        {
            AirShipBuildingData data = (AirShipBuildingData)build.data;
            // The star level stored by DeliverGoods comes from the reply's starLevel field.
            data.DeliverGoods(challengeId, json.Get("starLevel").GetInt());

            TaskEventManager.Instance.OnDeliverGoods();

            // The deliver event always fires first; the round event follows only when this
            // delivery leaves the data reporting IsFinish.
            if (data.IsFinish())
            {
                TaskEventManager.Instance.OnAirshipRound();
            }
        }

        void CompleteFail(Building build, int challengeId, JsonValue json)
        {

        }

        public void SendRestart(Building build)
        {
            SocketNetCommand command = new SocketNetCommand(21455, (JsonValue json) => { RestartSuccess(build, json); }, (json) => { RestartFail(build, json); });
            command.AddField("buildId", build.ID);
            SocketManager.GetInstance().Send(command);
        }

        void RestartSuccess(Building build, JsonValue json)
        {
            ((AirShipBuildingData)build.data).Restart();
        }

        void RestartFail(Building build, JsonValue json)
        {
            int sc = json.Get("sc").GetInt();
            // Only 2105 is logged. Other restart failures pass silently, and the local data is
            // left unchanged in every failure case.
            if (sc == 2105)
            {
                BJDebug.LogCR("restart times not enough!");
            }
        }

		public void SendAskHelp(Building build, int challengeId, int boxId)
		{
			// Only a success callback is given, so AskHelp marks the box locally only after the
			// server accepts the request.
			SocketNetCommand command = new SocketNetCommand(21456, (json) =>
			{
				((AirShipBuildingData)build.data).AskHelp(challengeId, boxId);
			});
			command.AddField("buildId", build.ID);
			command.AddField("barrierId", challengeId);
			command.AddField("orderId", boxId);
			SocketManager.GetInstance().Send(command);
		}

		private void SendGetNormalReward (Building build, int challengeId)
		{
			// Normal and super rewards share one command id and are told apart by the type field:
			// 1 here, 2 in SendGetSuperReward.
			SocketNetCommand command = new SocketNetCommand (21461, json => {
				GetNormalRewardSuccess (build, json);
			});
			command.AddField ("buildId", build.ID);
			command.AddField ("barrierId", challengeId);
			command.AddField ("type", 1);
			SocketManager.GetInstance ().Send (command);
		}

		public void SendGetSuperReward (Building build, int rewardIndex, int boxId)
		{
			SocketNetCommand command = new SocketNetCommand (21461, json => {
				GetSuperRewardSuccess (build, rewardIndex, boxId, json);
			});
			command.AddField ("buildId", build.ID);
			// The reward index travels in the barrierId field, which the other requests use for
			// the challenge id.
			command.AddField ("barrierId", rewardIndex);
			command.AddField ("boxId", boxId);
            command.AddField("type", 2);

            SocketManager.GetInstance ().Send (command);
		}

		void GetNormalRewardSuccess (Building build, JsonValue json)
		{
            AirShipBuildingData data = (AirShipBuildingData)build.data;
            // OnCollect updates the data first; the reply's currency is then applied with the
            // building's transform passed along.
            data.OnCollect ();
            RewardManager.Instance.ProcessCurrency(json, build.transform, null);
        }

		void GetSuperRewardSuccess (Building build, int rewardIndex, int boxId, JsonValue json)
		{
			AirShipBuildingData data = (AirShipBuildingData)build.data;
			data.GetSuperReward (rewardIndex, boxId);
			// Super rewards show a reward list built from the reply instead of going through
			// ProcessCurrency.
			RewardListController.Create (RuleInfo<RewardInfo>.Create (json), RewardTitleType.Box);
		}
	}
}
