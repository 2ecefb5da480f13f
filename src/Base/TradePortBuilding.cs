/*
 * Controller for the trade port building, registered under type id 10. It creates the port's data
 * and effect, starts the data in OnStart, and on tap picks a panel from the port's current state.
 */
namespace Base
{
	public class TradePortBuilding : BuildingDefinition
	{
		public TradePortBuilding(LSharpBehavior behavior) : base(behavior)
		{
			typeId = 10;
		}
		
		public override BuildingData OnAwake(Building build, BuildingInfo info)
		{
			return new TradePortBuildingData(build, info);
		}

		public override void OnStart(Building build)
		{
			base.OnStart(build);
			TradePortBuildingData data = (TradePortBuildingData) build.data;
			data.OnStart();
		}
		
		public override void OnTap(Building build)
		{
			base.OnTap(build);
			TradePortBuildingData data = (TradePortBuildingData) build.data;
			data.OnModelClick();
			// Closed and Trading do nothing. Locked offers to buy the opening at the config's cost
			// for number 1. Free opens the ship panel directly, and Trash opens it after a
			// confirmation. Standby opens the trade panel. CreateShip and RefreshTradeOrder offer
			// to finish the remaining time with diamonds.
			switch (data.CurrentState)
			{
				case TradePortState.Closed:
					break;
				case TradePortState.Locked:
					data.OnModelClick();
					BuyPanelController.Create(LanguageTool.GetText("open_trade_port"), data.build.config.GetCostInfoByNum(1), data.SendOpenCommand);
					break;
				case TradePortState.Free:
					TradeShipPanelController.Create(data);
					break;
				case TradePortState.Trash:
					ConfirmDlg.CreateConfirm((go) => TradeShipPanelController.Create(data), null, LanguageTool.GetText("trade_ship_trash_content"));
					break;
				case TradePortState.CreateShip:
					data.OnModelClick();
					BuyPanelController.CreateDiamondTime(LanguageTool.GetText("trade_ship_create_imme"), TimeCostType.TradeShipCreate, (int) data.ShipInfo.RemainingTime, data.SendDiamondCreateShip);
					break;
				case TradePortState.Standby:
					data.OnModelClick();
					TradePanelController.Create(data);
					break;
				case TradePortState.RefreshTradeOrder:
					data.OnModelClick();
					// Time left before the order refresh; at zero or below no purchase is offered.
					// Example: refresh at 1500 and now 1200 leave 300.
					long remainTime = data.ShipInfo.RefreshTime - GameManager.GetInstance().GetCurrentTime();
					if (remainTime <= 0)
						break;
					BuyPanelController.CreateDiamondTime(LanguageTool.GetText("trade_refresh_order"), TimeCostType.TradeOrderRefresh, (int) remainTime, data.SendDiamondRefreshOrderCommand);
					break;
				case TradePortState.Trading:
					break;
			}
		}

		public override BuildingEffect BindingEffect(Building build)
		{
			return new TradePortEffect(build);
		}
	}
}
