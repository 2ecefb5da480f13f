/*
 * Tracks a main task line's progress: the line id, the config of its current group, and a counter
 * for each task id. It can be built from a line id, starting at the group after the line's begin
 * id, or from saved JSON, which overrides the seeded counters. Refresh and NextGroup move to
 * another group and seed its counters. IsComplete and GetSkipCost compare the counters with each
 * unit's target.
 */
#region using

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Base
{
public class MainTaskInfo
{
    public int LineID
    {
        get;
        private set;
    }
    public int GroupID
    {
        get
        {
            return Config.ID;
        }
    }

    public MainTaskConfig Config
    {
        get;
        private set;
    }

    /// <summary>
    /// Counters from earlier groups are never removed, so a task id used again in a later group is
    /// reset only when Refresh seeds it.
    /// </summary>
    private Dictionary<int, int> values = new Dictionary<int, int>();

    public MainTaskInfo(int id)
    {
        LineID = id;
        Refresh(MainTaskManager.Instance.GetNext(TaskTriggerManager.Instance.GetBeginId(LineID)).ID);
    }

    public MainTaskInfo(JsonValue json)
    {
        LineID = json.Get("mainlineId").GetInt();
        int groupId = json.Get("groupId").GetInt();
        // Refresh seeds the counters first, and the saved taskInfo entries then overwrite them.
        Refresh(groupId);

        var arrayTask = json.Get("taskInfo");
        if (arrayTask == null || arrayTask.IsNull())
        {
            return;
        }
        for (int i = 0; i < arrayTask.GetLength(); i++)
		{
            var taskId = arrayTask.Get(i).Get("taskId").GetInt();
            var taskValue = arrayTask.Get(i).Get("value").GetInt();
            TaskInfo task = new TaskInfo(taskId, taskValue);
            
            values[task.TaskID] = task.Value;
        }
    }

    public void Refresh(int groupId)
    {
        Config = MainTaskManager.Instance.GetConfig(groupId);
        if (Config == null)
        {
            // An unknown group leaves Config null and the counters unchanged.
            return;
        }
        for (int i = 0; i < Config.UnitList.Count; i++)
        {
            int id = Config.UnitList[i].Info.TaskID;
            CheckValues(id);
            // Units marked IsClean start from 0. The others take the running count from
            // TaskEventManager.
            if (Config.UnitList[i].IsClean)
            {
                values[id] = 0;
            }
            else
            {
                values[id] = TaskEventManager.Instance.GetCountTaskValue(id);
            }
        }
    }

    public bool IsComplete()
    {
        // The line is complete only when every unit has reached its target. A group with no units
        // counts as complete.
        for (int i = 0; i < Config.UnitList.Count; i++)
        {
            var unit = Config.UnitList[i];
            if (GetValue(unit.Info.TaskID) < unit.Info.Value)
            {
                return false;
            }
        }
        return true;
    }

    public int GetValue(int taskId)
    {
        CheckValues(taskId);
        return values[taskId];
    }

    public void NextGroup()
    {
        var next = MainTaskManager.Instance.GetNext(Config.ID);
        if (next == null)
        {
            // When there is no next group, int.MinValue is passed as the group id in place of a
            // real one.
            Refresh(int.MinValue);
        }
        else
        {
            Refresh(next.ID);
        }
    }

    private void CheckValues(int taskId)
    {
        if (!values.ContainsKey(taskId))
        {
            values.Add(taskId, 0);
        }
    }

    public void AddInfoValue(int taskId, int value)
    {
        CheckValues(taskId);
        values[taskId] += value;
    }

    public void SetInfoValue(int taskId, int value)
    {
        CheckValues(taskId);
        // The value can only go up, so a lower incoming value is ignored.
        if (values[taskId] < value)
        {
            values[taskId] = value;
        }
    }

    public CostInfo GetSkipCost(MainTaskUnitConfig unit)
    {
        int curValue = GetValue(unit.Info.TaskID);
        // The cost scales with the fraction still undone, rounded up. For example, SkipCost 10
        // with value 3 of target 4 gives 10 × 0.25 = 2.5, which becomes 3 diamonds.
        int cost = Mathf.CeilToInt(unit.SkipCost * (1f - curValue * 1f / unit.Info.Value));
        CostInfo info = RuleInfo<CostInfo>.Create(KnapsackItem.Create(BaseKnapsackType.Diamond, cost));
        return info;
    }
}
}
