/*
 * Answers tree requests by building mResult and calling Response inside each handler, not after
 * the switch. Code 21015 is split by the request's isSpeed flag into a speed-up cost calculation
 * or a harvest echo. The help request replies with the result as it stands after Init, and
 * resurrection echoes the building id and end time.
 */
namespace Base
{

/// <summary>
/// 跳跳树

/// </summary>
public class TreeServer : ServerRequestHandler
{
    public TreeServer(LSharpBehavior behavior)
    {
        BJDebug.LogCR("--- Init ServerRequestHandler: TreeServer");

        AddHandler(21015);
        AddHandler(21019);
        AddHandler(21018);
    }

    public override void Handler(SocketNetCommand netCmd)
    {
        Init(netCmd);

        switch (mCode)
        {
            case 21015:
                TreeOperate();
                break;
            case 21019:
                HelpMe();
                break;
            case 21018:
                Resurrection();
                break;
        }
    }

    private void TreeOperate()
    {
        bool isSpeed = mCmd.FieldMap.Get("isSpeed").GetBoolean();
        if (isSpeed)
        {
            OnFast();
        }else
        {
            OnReap();
        }
    }

    private void HelpMe()
    {
        mCmd.GetHandler().Response(mResult);
    }

    private void Resurrection()
    {
        JsonValue buildingInfo = mCmd.FieldMap.Get("build");
        mResult.Add("buildId", buildingInfo.Get("buildId").GetInt());
        mResult.Add("endTime", buildingInfo.Get("endTime").GetLong());
        mCmd.GetHandler().Response(mResult);
    }

    /// <summary>
    /// 处理加速
    /// </summary>
    private void OnFast()
    {
        JsonValue cur = mCmd.FieldMap.Get("build");
        int id, remainTime, cost;
        long operatorTime;
        Building tree = null;
        CostInfo costInfo = new CostInfo();
        // Builds one cost across all buildings in the request; ids with no building are skipped.
        for (int i = 0, max = cur.GetLength(); i < max; i++)
        {
            id = cur.Get(i).Get("buildId").GetInt();
            operatorTime = cur.Get(i).Get("operatorTime").GetLong();
            BJDebug.LogCG(string.Format("建筑ID:{0},操作时间:{1}", id, Timer.ConvertIntDateTime(operatorTime)));
            tree = BuildingManager.Instance.GetBuildingByID(id);
            if (tree != null)
            {
                // Type 1 charges one fertilizer per tree; any other type charges diamonds for the
                // time left.
                if (mCmd.FieldMap.Get("type").GetInt() == 1)
                {
                    costInfo.AddItem(KnapsackItem.Create(BaseKnapsackType.Fertilizer, 1));
                }
                else
                {
                    // The time left is clamped at zero. EndTime 1200 with operatorTime 1150 gives
                    // 50, and an end time already passed gives 0.
                    remainTime = (int)UnityEngine.Mathf.Max(((TreeBuildingData)tree.data).EndTime - operatorTime, 0f);
                    cost = TimeCostManager.Instance.GetDiamondNumByTime(TimeCostType.Produce, remainTime);
                    costInfo.AddItem(KnapsackItem.Create(BaseKnapsackType.Diamond, cost));
                }
            }
        }
        mResult.Add("costInfo", costInfo.ToJson());
        mCmd.GetHandler().Response(mResult);
    }

    /// <summary>
    /// 处理收获
    /// </summary>
    private void OnReap()
    {
        JsonValue cur = mCmd.FieldMap.Get("build");
        int id;
        Building tree = null;
		long endTime;
        JsonValue endValues = JsonValue.Array();
        JsonValue end = null;
        for (int i = 0, max = cur.GetLength(); i < max; i++)
        {
            end = new JsonValue();
            id = cur.Get(i).Get("buildId").GetInt();
			endTime = cur.Get(i).Get("endTime").GetLong();
			tree = BuildingManager.Instance.GetBuildingByID(id);
            if (tree != null)
            {
				end.Add("buildId", id);
				end.Add("endTime", endTime);
            }
            // An entry is appended even for an unknown building, as an empty object, so the array
            // has one entry per request item.
            endValues.Add(end);
        }
        mResult.Add("endTime", endValues);
        mCmd.GetHandler().Response(mResult);
    }
}

}
