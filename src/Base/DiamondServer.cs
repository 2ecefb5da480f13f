/*
 * Prices diamond actions locally: finishing a building early, speeding up the front of a
 * production queue, and buying resources outright. Each method adds cost and gain data to mResult,
 * logs it and responds itself. Handler never responds, so FinishByDiamond sends nothing for any
 * type other than FinishBuilding. BuyComplete reads the building's ProductionBuildingData queue
 * and shifts the end times of the later cells by the time bought.
 */
using UnityEngine;

namespace Base
{
    public class DiamondServer : ServerRequestHandler
    {
        public DiamondServer(LSharpBehavior behavior)
        {
			BJDebug.LogCR("--- Init ServerRequestHandler: DiamondServer"); 

            AddHandler(20005);
            AddHandler(21006);
            AddHandler(21003);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

            switch (mCode)
            {
                case 20005:
                    FinishByDiamond();
                    break;
                case 21006:
                    BuyComplete();
                    break;
                case 21003:
                    BuyResourceByDiamond();
                    break;
            }
        }

        void FinishByDiamond()
        {
            JsonValue jsonValue = mCmd.FieldMap;
            DiamondFinishType type = (DiamondFinishType)jsonValue.Get("type").GetInt();
            switch (type)
            {
                case DiamondFinishType.FinishBuilding:
                    Create();
                    break;
            }
        }

        void Create()
        {
            // The cost is echoed from the request's own costInfo field rather than computed here.
            mResult.Add("costInfo", mCmd.FieldMap.Get("costInfo"));
            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }

        void BuyComplete()
        {
            long time = mCmd.FieldMap.Get("time").GetLong();
            long operaTime = mCmd.FieldMap.Get("operatorTime").GetLong();
            // Remaining time is clamped at zero: time 1300 and operatorTime 1000 give 300, and an
            // operatorTime past time gives 0.
            int dTime = (int)Mathf.Max(time - operaTime, 0);
            int buildId = mCmd.FieldMap.Get("buildId").GetInt();
            Building building = BuildingManager.Instance.GetBuildingByID(buildId);
            ProductionBuildingData data = (ProductionBuildingData)building.data;
            
            // Peek reads the front cell without removing it; that cell is the one being sped up.
            ProductionBuildingData.ProduceCell cell = data.ProduceQueue.Peek();
            ResourcesConfig conf = ResourcesManager.Instance.GetResourcesConfigById(cell.resID);


            JsonValue jRes = new JsonValue();
            jRes.Add("resource", cell.resID);
            jRes.Add("num", conf.ProduceNum);
            jRes.Add("buildId", buildId);
            
            KnapsackItem costItem = null;
            // Type 1 pays with one item of type 100012 instead of a time-based price. It moves the
            // front cell's end earlier by fertilizerReduceTime * 60, e.g. value 5 turns endTime
            // 2000 into 1700. dTime is capped at that same amount, so later cells shift no
            // further.
            if (mCmd.FieldMap.Get("type").GetInt() == 1)
            {
                costItem = KnapsackItem.Create(100012, 1);
                int nextTime = (int)(cell.endTime - GameConfigValuesManager.Instance.GetIntValue("fertilizerReduceTime") * 60);
                dTime = Mathf.Min(dTime, GameConfigValuesManager.Instance.GetIntValue("fertilizerReduceTime") * 60);
                jRes.Add("endTime", Mathf.Max(0, nextTime));
            }
            else
            {
                // Any other type pays the price of the full remaining dTime, and the front cell
                // ends at 0.
                int diamond = TimeCostManager.Instance.GetDiamondNumByTime(TimeCostType.Produce, dTime);
                costItem = KnapsackItem.Create(102, diamond);
                jRes.Add("endTime", 0);
            }
            
            mResult.Add("costInfo", JsonValue.Array().Add(costItem.ToJson()));

            JsonValue timeArr = JsonValue.Array();
            int index = 0;
            // The first cell is skipped, so nextTime covers only the queued cells behind it. Each
            // is moved earlier by dTime, e.g. ends [1300, 1600, 1900] with dTime 300 give [1300,
            // 1600].
            foreach (var pCell in data.ProduceQueue)
            {
                if (index == 0) { index++; continue; }
                
                timeArr.Add(pCell.endTime - dTime);
            }

            jRes.Add("nextTime", timeArr);
            mResult.Add("resourceGainInfo", jRes);


            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }

        void BuyResourceByDiamond()
        {
            // The bought items themselves are echoed as the reward. Only the price is computed
            // below.
            mResult.Add("rewardInfo", mCmd.FieldMap.Get("buyInfo"));

            JsonValue buyInfo = mCmd.FieldMap.Get("buyInfo");
            int diamond = 0;
            int type, num;
            ResourcesConfig conf = null;
            for (int i = 0; i < buyInfo.GetLength(); i++)
            {
                type = buyInfo.Get(i).Get("type").GetInt();
                num = buyInfo.Get(i).Get("num").GetInt();
                if (type == 101)//金币
                {
                    // Coin price is rounded up per entry, e.g. 250 coins at CoinPrice 0.02 cost 5.
                    // Two coin entries are rounded separately before being summed.
                    diamond += Mathf.CeilToInt(num * GameConfigValuesManager.Instance.GetFloatValue("CoinPrice"));
                }
                else //其他资源
                {
                    conf = ResourcesManager.Instance.GetResourcesConfigById(type);
                    // Other resources are priced by their config's Diamond value times num.
                    diamond += conf.Diamond * num;
                }
            }

            CostInfo costInfo = new CostInfo();
            costInfo.AddItem(KnapsackItem.Create(102, diamond));

            mResult.Add("costInfo", costInfo.ToJson());

            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }

            
        
    }


}
