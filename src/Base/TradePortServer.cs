/*
 * Answers trade-port requests for a set of registered command codes. After Init, mCode picks one
 * builder, which adds fields to mResult from the request, building state and cost tables. A single
 * Response then sends mResult, so every registered code gets a reply, even when its builder adds
 * nothing.
 */
namespace Base
{
public class TradePortServer : ServerRequestHandler
{
    public TradePortServer(LSharpBehavior behavior)
    {
        BJDebug.LogCR("--- Init ServerRequestHandler: TradePortServer");

        AddHandler(21062);
        AddHandler(21063);
        AddHandler(21064);
        AddHandler(21065);
        AddHandler(21066);
        AddHandler(21067);
        AddHandler(21068);
        AddHandler(21070);
    }

    public override void Handler(SocketNetCommand netCmd)
    {
        Init(netCmd);

        switch (mCode)
        {
            case 21062:
                OnBuyPort();
                break;
            case 21063:
                OnCreateOrder();
                break;
            case 21064:
                OnSelectShip();
                break;
            case 21065:
                OnStartTrade();
                break;
            case 21066:
                OnCreateShipComplete();
                break;
            case 21067:
                OnClearOrder();
                break;
            case 21068:
                OnCreateShipImme();
                break;
            case 21070:
                OnDiamodeCreateOrder();
                break;
        }
        // One response for all codes, sent after the builder has run.
        mCmd.GetHandler().Response(mResult);
        BJDebug.LogCR(JsonUtility.ToStringForJS(mResult));
    }


    private void OnBuyPort()
    {
        int index = mCmd.FieldMap.Get("buildId").GetInt();
        BuildingConfig building = BuildingManager.Instance.GetBuildingByID(index).config;

        mResult.Add("buildId", index);
        mResult.Add("costInfo", building.GetCostInfoByNum(1).ToJson());
    }


    /// <summary>
    /// 刷新订单
    /// </summary>
    private void OnCreateOrder()
    {
        // The request's trade info is echoed back unchanged.
        mResult.Add("tradeInfo", mCmd.FieldMap.Get("tradeInfo"));
    }


    private void OnSelectShip()
    {
        JsonValue optionInfo = new JsonValue();

        int shipId = mCmd.FieldMap.Get("shipId").GetInt();
        long operaTime = mCmd.FieldMap.Get("operateTime").GetLong();
        optionInfo.Add("shipId", shipId);
        // The build end time is the operation time plus the ship's configured build time. For
        // example, 1000 + 300 gives 1300.
        optionInfo.Add("buildEndTime", operaTime + TradeShipManager.Instance.GetConfig(shipId).CreateTime);

        mResult.Add("portInfo", optionInfo);
        mResult.Add("buildId", mCmd.FieldMap.Get("buildId"));
    }

    private void OnStartTrade()
    {
        
        Building trade = BuildingManager.Instance.GetBuildingByID(mCmd.FieldMap.Get("buildId").GetInt());
        TradePortBuildingData data = (TradePortBuildingData)trade.data;
        JsonValue value = new JsonValue();
        // The reported ship count is one less than the port's current count; a count of 3 becomes
        // 2.
        value.Add("count", data.ShipInfo.Count - 1);
        mResult.Add("buildId", trade.ID);
        mResult.Add("shipInfo", value);
        mResult.Add("tradeInfo", mCmd.FieldMap.Get("tradeInfo"));
        mResult.Add("costInfo", data.TradeInfo.Cost.ToJson());
        mResult.Add("rewardInfo", data.TradeInfo.Reward.ToJson());
    }

    private void OnCreateShipComplete()
    {
        Building trade = BuildingManager.Instance.GetBuildingByID(mCmd.FieldMap.Get("buildId").GetInt());
        TradePortBuildingData data = (TradePortBuildingData)trade.data;
        TradeShipConfig shipConfig = TradeShipManager.Instance.GetConfig(data.ShipInfo.ShipId);
        JsonValue value = new JsonValue();
        value.Add("count", shipConfig.TransportNum);
        mResult.Add("shipInfo", value);
        mResult.Add("tradeInfo", mCmd.FieldMap.Get("tradeInfo"));
    }

    private void OnCreateShipImme()
    {
        // This reuses the completion fields (shipInfo and tradeInfo) and adds the instant-build
        // cost on top.
        OnCreateShipComplete();


        int id = mCmd.FieldMap.Get("buildId").GetInt();
        Building trade = BuildingManager.Instance.GetBuildingByID(id);
        TradePortBuildingData data = (TradePortBuildingData)trade.data;
        // The cost is priced from the ship's remaining build time, truncated to an int.
        mResult.Add("costInfo", TimeCostManager.Instance.GetCostByTime(TimeCostType.TradeShipCreate, (int)data.ShipInfo.RemainingTime).ToJson());
    }

    private void OnClearOrder()
    {
    }


    private void OnDiamodeCreateOrder()
    {
        int id = mCmd.FieldMap.Get("buildId").GetInt();
        Building trade = BuildingManager.Instance.GetBuildingByID(id);
        TradePortBuildingData data = (TradePortBuildingData)trade.data;
        // The remaining time until the order refresh; with RefreshTime 500 and now 440 this gives
        // 60. It is not clamped, so it can be negative.
        int remain = (int)(data.ShipInfo.RefreshTime - GameManager.GetInstance().GetCurrentTime());
        mResult.Add("costInfo", TimeCostManager.Instance.GetCostByTime(TimeCostType.TradeOrderRefresh, remain).ToJson());
        mResult.Add("tradeInfo", mCmd.FieldMap.Get("tradeInfo"));
    }
}

}
