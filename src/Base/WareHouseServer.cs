/*
 * Answers the warehouse upgrade request by replying with the building id and a level one above the
 * warehouse's current level, then logs the result.
 */
namespace Base
{
    /// <summary>
    /// 仓库
    /// </summary>
    public class WareHouseServer : ServerRequestHandler
    {
        public WareHouseServer(LSharpBehavior behavior)
        {
            BJDebug.LogCR("--- Init ServerRequestHandler: WareHouseServer");
            AddHandler(21002);
        }

        public override void Handler(SocketNetCommand netCmd)
        {
            Init(netCmd);

            switch (mCode)
            {
                case 21002:
                    OnWareHouseUp();
                    break;
            }
        }

        private void OnWareHouseUp()
        {
            JsonValue cur = mCmd.FieldMap;
            JsonValue changeBuilding = new JsonValue();
            int id = cur.Get("id").GetInt();
            Building ware = BuildingManager.Instance.GetBuildingByID(id);
            // The reported level is the current level plus one, so level 4 is answered as 5.
            int level = ((WarehouseBuildingData)ware.data).CurrentLevel + 1;
            changeBuilding.Add("id",id);
            changeBuilding.Add("level",level);
            mResult.Add("changeBuilding",changeBuilding);
            mCmd.GetHandler().Response(mResult);
            BJDebug.LogCR(JsonUtility.ToString(mResult));
        }
    }
}
