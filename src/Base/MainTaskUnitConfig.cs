/*
 * Holds one step of a main task: its group, a TaskInfo built from the task id and target value, an
 * icon, a skip cost and a content key that is localized when read. The icon field is JSON text
 * parsed a second time. SkipCost survives only when isClean is 1; for example, jumpCost 5 with
 * isClean 0 leaves SkipCost at 0.
 */
namespace Base
{
	public class MainTaskUnitConfig
	{
        public MainTaskUnitConfig(JsonValue json)
		{			
			GroupId = json.Get("groupId").GetInt();
            int taskId = json.Get("taskId").GetInt();
            int targetValue = json.Get("targetValue").GetInt();
            Info = new TaskInfo(taskId, targetValue);
            Icon = new MainTaskIcon(JsonUtility.ToObjectFromJS(json.Get("icon").GetString()));
            SkipCost = json.Get("jumpCost").GetInt();
            IsClean = json.Get("isClean").GetInt() == 1;
            content = json.Get("content").GetString();

            if (!IsClean)
            {
                SkipCost = 0;
            }
		}

        public int GroupId { get; private set; }
        public TaskInfo Info { get; private set; }
        public MainTaskIcon Icon { get; private set; }
        public bool IsClean { get; private set; }
        public int SkipCost { get; private set; }
        private string content;
        public string Content 
        {
            get
            {
                return LanguageTool.GetText(content);
            }
        }
        
	}
}
