/*
 * Holds a task's request id in converted form, along with its target value; TaskType and Key are
 * derived from the converted id on each read.
 */
namespace Base
{
    public class TaskInfo
    {
        public int Value;

        public TaskInfo(int taskId, int value = 0)
        {
            // TaskID is the converted key used by the progress tables; InitID keeps the raw id.
            TaskID = TaskEventManager.TaskIdToTrueKey(taskId);
            Value = value;
            InitID = taskId;
        }

        public int TaskID { get; private set; }
        public int InitID { get; private set; }
        public TaskRequestType TaskType { get { return TaskEventManager.GetType(TaskID); } }
        public int Key { get { return TaskEventManager.GetKey(TaskID); } }
    }
}
