namespace Base
{
	/// <summary>
	/// 道具导航流程数据结构
	/// </summary>
	public class NavigationStepData
	{
		public NavigationStepData()
		{

		}
		public NavigationStepData(JsonValue json)
		{
			id = json.Get("id").GetInt();
			path = json.Get("path").GetString();
			method = json.Get("method").GetString();
			pathDesc = json.Get("pathDesc").GetString();
			level = json.Get("level").GetInt();
			btnType = (OpBtnType)json.Get("btnType").GetInt();
			btnGroupId = json.Get("btnGroupId").GetInt();
			iconBg = json.Get("iconBg").GetInt();
			// pos is required; offset may be missing, and then it becomes zero.
			JsonValue posInfo = JsonUtility.ToObjectFromJS(json.Get("pos").ToString());

			// The position is read as whole numbers while the offset keeps fractions. The
			// position's z is always 0.
			PosShift = new UnityEngine.Vector2(posInfo.Get("x").GetInt(), posInfo.Get("y").GetInt());
			JsonValue offsetInfo = JsonUtility.ToObjectFromJS(json.Get("offset").ToString());
			if (offsetInfo.IsNull())
				Offset = UnityEngine.Vector3.zero;
			else
				Offset = new UnityEngine.Vector3(offsetInfo.Get("x").GetFloat(), offsetInfo.Get("y").GetFloat(), 0);
		}

		/// <summary>
		/// 流程Id
		/// </summary>
		public int id { get; set; }

		/// <summary>
		/// 一组内 为1的代表主按钮 剩下的显示为次要按钮
		/// </summary>
		public int btnGroupId{get;private set;}

		/// <summary>
		/// UI文件路径
		/// </summary>
		public string path { get; set; }

		/// <summary>
		/// 执行方法
		/// </summary>
		public string method { get; set; }

		/// <summary>
		/// 文本
		/// </summary>
		public string pathDesc { get; set; }

		/// <summary>
		/// 最小等级条件
		/// </summary>
		public int level { get; set; }

		/// <summary>
		/// 按钮类型
		/// </summary>
		public OpBtnType btnType
		{ get; set; }

		/// <summary>
		/// 条件配置
		/// </summary>
		public ConditionConfig conditionConfig { get; set; }
		/// <summary>
		/// 引导按钮icon
		/// </summary>
		public int iconBg{ get; private set;}

		/// <summary>
		/// 引导按钮位置
		/// </summary>
		public UnityEngine.Vector3 PosShift { get; private set; }

		/// <summary>
		/// 引导按钮偏移
		/// </summary>
		public UnityEngine.Vector3 Offset{ get; private set; }
	}
}
