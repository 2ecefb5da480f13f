/*
 * Answers building requests locally. Code 21001 is split on the request's operType into create,
 * move, rotate and finish. Code 21008 answers a rollback with an updated collect count. Each
 * branch fills mResult, logs it and sends the response itself; Handler never responds, so an
 * operType outside the four handled values gets no reply. BuildInit builds the shared id, configId
 * and position object that Create, Move and Euler then extend.
 */
using UnityEngine;

namespace Base
{
    public class BuildingServer : ServerRequestHandler
    {
        public BuildingServer(LSharpBehavior behavior)
        {
			BJDebug.LogCR("--- Init ServerRequestHandler: BuildingServer"); 
            AddHandler(21001);
            AddHandler(21008);

        }

        public override void Handler(SocketNetCommand netCmd)
        {
            // Init(netCmd) runs before the switch because mCode is read right after it. A code
            // matching neither case produces no response.
            Init(netCmd);

            switch (mCode)
            {
                case 21001:
                    buildOperate();
                    break;
                case 21008:
                    BuildRollback();
                    break;
            }
        }


        void BuildRollback()
        {
            int id = mCmd.FieldMap.Get("buildId").GetInt();
            BuildingConfig conf = BuildingManager.Instance.GetBuildingByID(id).config;

            JsonValue updateInfo = new JsonValue();
            updateInfo.Add("configId", conf.Id);
            // Reports the collect count for this config plus one, so a count of 2 goes out as num
            // 3.
            updateInfo.Add("num", BuildingManager.Instance.GetCollectNumByConfigId(conf.Id) + 1);
            mResult.Add("updateInfo", updateInfo);


            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }


        void buildOperate()
        {
            JsonValue jsonValue = mCmd.FieldMap;
            // The integer operType is cast straight to BuildOperateType. A value matching none of
            // the cases falls through silently.
            BuildOperateType type = (BuildOperateType)jsonValue.Get("operType").GetInt();
            switch (type)
            {
                case BuildOperateType.Create:
                    Create();
                    break;
                case BuildOperateType.Move:
                    Move();
                    break;
                case BuildOperateType.Euler:
                    Euler();
                    break;
                case BuildOperateType.ConstructFinish:
                    Finish();
                    break;
            }
        }


        /// <summary>
        /// The position always comes from the current request's x, y and z fields, not from stored
        /// building state. Callers add euler and any other fields after this returns.
        /// </summary>
        JsonValue BuildInit(int id, int configId)
        {
            JsonValue changeBuilding = new JsonValue();
            changeBuilding.Add("id", id);
            changeBuilding.Add("configId", configId);

            JsonValue position = new JsonValue();
            position.Add("x", mCmd.FieldMap.Get("x").GetInt());
            position.Add("y", mCmd.FieldMap.Get("y").GetInt());
            position.Add("z", mCmd.FieldMap.Get("z").GetInt());
            changeBuilding.Add("position", position);

            return changeBuilding;
        }
        void Create()
        {
            int configId = mCmd.FieldMap.Get("configId").GetInt();
            BuildingConfig conf = BuildingManager.Instance.GetBuildingConfigByID(configId);

            int index  = BuildingManager.Instance.GetBuildingsByConfigId(configId).Count;

            int id = mCmd.FieldMap.Get("id").GetInt();
            JsonValue changeBuilding = BuildInit(id, configId);
            // t is the construction time. It is zero when no wait is needed, which sets createFlag
            // true; otherwise buildEndTime is now + t, e.g. now 1000 and t 60 give 1060.
            int t = conf.GetTimeByNum(BuildingManager.Instance.GetIndexByBuilding(configId, null));
            changeBuilding.Add("euler", 0);
            changeBuilding.Add("createFlag", t == 0);
            changeBuilding.Add("buildEndTime", GameManager.GetInstance().GetCurrentTime() + t);

            JsonValue info = new JsonValue();

            // The info block depends on the building type; trees, role buildings and all
            // others get different fields.
            if (conf.Type == (int)BuildingType.Tree)
            {
                // A tree's endTime uses only the first resource's ProduceTime. If AllRes is empty,
                // no endTime field is sent at all.
                var res = conf.AllRes;
                if (res.Count != 0)
                {
                    ResourcesConfig resConf = ResourcesManager.Instance.GetResourcesConfigById(res[0]);
                    long endTime = GameManager.GetInstance().GetCurrentTime() + resConf.ProduceTime;
                    info.Add("endTime", endTime);
                }


                info.Add("isHelp", false);
                info.Add("finishTimes", 0);
                info.Add("icon", string.Empty);
                info.Add("gpid", string.Empty);
                info.Add("name", string.Empty);
                info.Add("level", 0);
            }
            else if (conf.Type == (int)BuildingType.Role)
            {
                // Production time is counted from the end of construction: now 1000, t 60 and
                // ProduceTime 300 give 1360.
                info.Add("time", GameManager.GetInstance().GetCurrentTime() + t + conf.ProduceTime);
            }
            else
            {
                // Other building types start with the queue count from the config's InitJson and
                // an empty queue.
                info.Add("queueCount", conf.InitJson.Get("queuecount").GetInt());
                info.Add("queue", JsonValue.Array());
            }
                
            changeBuilding.Add("info", info);
            mResult.Add("changeBuilding", changeBuilding);

            // A cost is only attached when GetCollectNumByConfigId returns 0 for this config;
            // otherwise costInfo is an empty array.
            if (BuildingManager.Instance.GetCollectNumByConfigId(configId) == 0)
            {
                JsonValue costInfo = conf.GetCostInfoByNum(index + 1).ToJson();
                mResult.Add("costInfo", costInfo);
            }
            else
            {
                mResult.Add("costInfo", JsonValue.Array());
            }
            BJDebug.LogCR(JsonUtility.ToStringForJS(mResult));
            mCmd.GetHandler().Response(mResult);
        }

        void Move()
        {
			int id = mCmd.FieldMap.Get("id").GetInt();
			Building building = BuildingManager.Instance.GetBuildingByID (id);

            // Move reports the new position with euler fixed at 0. Euler below sends the requested
            // euler instead.
            JsonValue changeBuilding = BuildInit(id, building.config.Id);

            changeBuilding.Add("euler", 0);
            mResult.Add("changeBuilding", changeBuilding);
            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }

        void Euler()
        {
			int id = mCmd.FieldMap.Get("id").GetInt();
			Building building = BuildingManager.Instance.GetBuildingByID (id);
			
			JsonValue changeBuilding = BuildInit(id, building.config.Id);

            changeBuilding.Add("euler",  mCmd.FieldMap.Get("euler").GetInt());

            mResult.Add("changeBuilding", changeBuilding);
            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }

        void Finish()
        {
            // A finished construction is answered with an empty changeBuilding object.
            JsonValue changeBuilding = new JsonValue();
            mResult.Add("changeBuilding", changeBuilding);
            BJDebug.LogCR(JsonUtility.ToString(mResult));
            mCmd.GetHandler().Response(mResult);
        }

    }
}
