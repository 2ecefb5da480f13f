/*
 * Drives the exchange building and its server traffic. OnAwake builds the ExchangeBuildingData and
 * at once requests its order list without blocking. Taps open the owner or visitor panel, and
 * visiting a non-NPC base first fetches that player's columns. Each Send method wraps one request
 * in a SocketNetCommand and applies the reply to the same ExchangeBuildingData, with
 * ProcessCurrency settling resource changes. Some requests go through SocketDelayManager.SendDelay
 * and others straight through SocketManager, and the sending flag allows only one
 * SendGetDataCommand request in flight at a time.
 */
using System.IO;
using static SystemDelegate;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// 市场大厅执行委托.
	/// </summary>
	public sealed class ExchangeBuilding : BuildingDefinition
	{
		public ExchangeBuilding (LSharpBehavior behavior) : base (behavior)
		{
			typeId = 12;
		}

		public override BuildingData OnAwake (Building build, BuildingInfo info)
		{
			ExchangeBuildingData data = new ExchangeBuildingData (build, info);
			SendGetOrderCommand (data);
			return data;
		}

		public override BuildingTip AddTip (Building build)
		{
            return (ExchangeBuildTip)LSharpHelper.AddLSharp<LSharpBehavior>(HudItemController.Instance.Create(build.TopAnchor, HUDItemType.ExchangeTip), "ExchangeBuildTip", false).GetController();
		}

        public override void OnTap (Building build)
		{
			base.OnTap (build);
			build.PlayClickAnimation (null);
			ExchangePanelController.Create ((ExchangeBuildingData)build.data);
		}

		public override void OnVisitTap (Building build)
		{
			base.OnVisitTap (build);
			build.PlayClickAnimation (null);
			// Visiting an NPC uses the data already held. Visiting a player first loads that
			// player's columns by GpId, and the panel opens only after the reply has been applied.
			if (FriendManager.Instance.IsVisitNpc ()) {
				ExchangeVisitPanelController.Create ((ExchangeBuildingData)build.data);
			} else {
				SendGetDataCommand (build, FriendManager.Instance.BaseVisitInfo.GpId, () => {
					ExchangeVisitPanelController.Create ((ExchangeBuildingData)build.data);
				});
			}
		}

		#region command

		public void SendUnlockCommand (ExchangeBuildingData data, int columnId)
		{
			// The unlock cost is the column's Diamond value as item 102. The request is sent only
			// if CostCheck passes, and the cost is deducted locally through ProcessCurrency only
			// after the server confirms.
			CostInfo info = new CostInfo ();
			info.AddItem (KnapsackItem.Create (102, data.GetCell (columnId).Diamond));
			if (RewardManager.Instance.CostCheck (info, true)) {
				SocketNetCommand command = new SocketNetCommand (21091, (json) => {
					data.AddExchangeCell (columnId);
					RewardManager.Instance.ProcessCurrency (null, info);
				});
				command.AddField ("columnId", columnId);
				SocketDelayManager.Instance.SendDelay (command, false);
			}
		}

		/// <summary>
		/// Set from the moment a data request is sent until its reply or failure arrives; while it
		/// is set, SendGetDataCommand returns at once and onSucess is never called for that
		/// attempt.
		/// </summary>
		private bool sending = false;

		public void SendGetDataCommand (Building build, string gpId, VoidDelegate onSucess = null)
		{
			if (sending)
				return;
			ExchangeBuildingData data = (ExchangeBuildingData)build.data;
			SocketNetCommand command = new SocketNetCommand (21092, (json) => {
				data.Init (json.Get ("column"));
				sending = false;
				build.ShowTip (true);
				if (onSucess != null) onSucess ();
			}, GetDataFail);
			command.AddField ("sellGpId", gpId);
			SocketManager.GetInstance ().Send (command);
			// Both the success callback and GetDataFail clear the flag, so a failed request does
			// not block the next one.
			sending = true;
		}

		void GetDataFail (JsonValue json)
		{
			sending = false;
			ConfirmDlg.CreateErrorInfo (json);
		}

		public void SendSellCommand (ExchangeBuildingData data, int columnId, int type, int num, int price)
		{
			SocketNetCommand command = new SocketNetCommand (21093, (json) => {
				// On success the sold item is added to the column, and its type and num are
				// charged locally as a cost.
				KnapsackItem item = KnapsackItem.Create (type, num);
				data.AddSellInfo (columnId, item, price);
				RewardManager.Instance.ProcessCurrency (null, RuleInfo<CostInfo>.Create (item));
			});
			JsonValue sellInfo = new JsonValue ();
			sellInfo.Add ("resourceId", type);
			sellInfo.Add ("num", num);
			sellInfo.Add ("allPrice", price);
			// sellTime is the client's current game time.
			sellInfo.Add ("sellTime", GameManager.GetInstance ().GetCurrentTime ());
			command.AddField ("columnId", columnId);
			command.AddField ("sellInfo", sellInfo);
			SocketDelayManager.Instance.SendDelay (command, false);
		}

		public void SendCanelSellCommand (ExchangeBuildingData data, int columnId)
		{
			SocketNetCommand command = new SocketNetCommand (21094, (json) => {
				RewardManager.Instance.ProcessCurrency (json);
                data.CanelSell (columnId);
			}, (json) => {
				// For status 1405 the column is marked SoldOut and the sold-out message is shown
				// instead of cancelling. Other failure codes are ignored here.
				if (json.Get ("sc").GetInt () == 1405) {
					data.GetCell (columnId).SoldOut ();
					ConfirmDlg.CreateInfo (LanguageTool.GetText (LanguageExchangeKeys.exchange_buy_sold_out));
				}
			});
			command.AddField ("columnId", columnId);
			SocketManager.GetInstance ().Send (command);
		}

		public void SendTakeCoinCommand (ExchangeBuildingData data, int columnId)
		{
			SocketNetCommand command = new SocketNetCommand (21095, (json) => {
				data.TakeCoin (columnId);
			});
			command.AddField ("columnId", columnId);
			SocketDelayManager.Instance.SendDelay (command, false);
		}

		public void SendFastOrderCommand (ExchangeBuildingData data)
		{
			// The fast and normal order requests share GetOrderSuccess.
			SocketNetCommand command = new SocketNetCommand (21096, (json) => {
				GetOrderSuccess (json, data);
			});
			SocketManager.GetInstance ().Send (command);
		}

		public void SendGetOrderCommand (ExchangeBuildingData data)
		{
			SocketNetCommand command = new SocketNetCommand (21098, (json) => {
				GetOrderSuccess (json, data);
			});
			// Only this order request is non-blocking, and OnAwake sends it for every new data
			// object.
			command.SetIsBlock (false);
			SocketManager.GetInstance ().Send (command);
		}

		void GetOrderSuccess (JsonValue json, ExchangeBuildingData data)
		{
			// The reply's nextRefreshTime and orderInfo update the data's orders, and any currency
			// in the reply is applied afterwards.
			data.UpdateOrderInfo (json.Get ("nextRefreshTime").GetLong (), json.Get ("orderInfo"));
			RewardManager.Instance.ProcessCurrency (json);
		}

		public void SendBuyOrderCommand (ExchangeBuildingData data, string sellGpId, int columnId, long addTime)
		{
			SocketNetCommand command = new SocketNetCommand (21097, (json) => {
				RewardManager.Instance.ProcessCurrency (json);
				ExchangeBuildingData.Order order = data.GetOrder (sellGpId, columnId, addTime);
				// In visit mode the purchase is recorded with BuySuccess; otherwise the order is
				// marked sold with the flag true. In both cases the tip is refreshed.
				if (GlobalConfig.isVisitModel) {
					data.BuySuccess (columnId, addTime);
                }
				else {
					data.AlreadySold (sellGpId, columnId, addTime, true);
				}
                data.build.ShowTip (true);
			}, json => {
                BJDebug.LogCG(this, JsonUtility.ToString(json));
				// 1409 shows the sold-out message and marks the order sold with the flag false.
				// Any other failure goes to BuyFail.
				if (json.Get ("sc").GetInt () == 1409) {
					ConfirmDlg.CreateInfo (LanguageTool.GetText (LanguageExchangeKeys.exchange_buy_sold_out));
					data.AlreadySold (sellGpId, columnId, addTime, false);
				}
				else {
					BuyFail (json);
				}
			});
			command.AddField ("sellGpId", sellGpId);
			command.AddField ("columnId", columnId);
			command.AddField ("addedTime", addTime);
			SocketManager.GetInstance ().Send (command);
		}

		public void SendBuyNpcOrder (ExchangeBuildingData data, string roleId, int columnId)
		{
			SocketNetCommand command = new SocketNetCommand (21198, (json) => {
				RewardManager.Instance.ProcessCurrency (json);
				data.BuyNpcSuccess (columnId);
			}, BuyFail);
			// The NPC's roleId is sent in the buildId field.
			command.AddField ("buildId", roleId);
			command.AddField ("columnId", columnId);
			SocketManager.GetInstance ().Send (command);
		}

		void BuyFail (JsonValue json)
		{
			// For 1213 a confirm dialog appears only in visit mode, and confirming it returns
			// home; outside visit mode 1213 shows nothing. Other codes show a weak tip whose text
			// is the status code.
			if (json.Get ("sc").GetInt () == 1213) {
                if (GlobalConfig.isVisitModel)
                {
                    ConfirmDlg.CreateConfirm(go =>
                    {
                        VisitUIController.Instance.OnGoHome();
                    }, null, LanguageTool.GetText(LanguageExchangeKeys.exchange_warehouse_full));
                }
            }
            else {
				WeakTipController.Create (json.Get ("sc").GetString ());
			}
		}
		#endregion
	}
}
