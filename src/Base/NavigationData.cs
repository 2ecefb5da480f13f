/*
 * Row of the item navigation config, pairing an item id with the guide step ids that lead to a
 * feature for it. Each instance also keeps its own index-keyed dictionary of further
 * NavigationData entries. Add logs a duplicate key and ignores it, and Get returns null for a
 * missing key.
 */
using System.Collections.Generic;

namespace Base
{
	/// <summary>
	/// 道具导航流程数据结构
	/// </summary>
	public class NavigationData
	{
		private Dictionary<int,NavigationData> s_lstStep = new Dictionary<int,NavigationData>();

		public NavigationData()
		{

		}
		/// <summary>
		/// The parameterless constructor leaves guideIds null; only this JSON constructor creates
		/// the list.
		/// </summary>
		public NavigationData(JsonValue json)
		{
			guideIds = new List<int>();
			itemId = json.Get("itemId").GetInt();
			// guideIds is stored as JSON text in the row and parsed here, and each element is read
			// as an int.
			JsonValue list = JsonUtility.ToObject(json.Get("guideIds").GetString());
			for (int i = 0; i < list.GetLength(); i++)
			{
				guideIds.Add(list.Get(i).GetInt());
			}
		}

		public Dictionary<int, NavigationData> GetlstStep()
		{
			return s_lstStep;
		}

		public void Add(int index, NavigationData data)
		{
			if (ContainsKey(index))
			{
				// The log shows the rejected entry's itemId, not the duplicate index.
				BJDebug.LogCG("配置异常，重复添加id:" + data.itemId);
			}
			else
			{
				s_lstStep.Add(index, data);
			}
		}

		public NavigationData Get(int index)
		{
			if (ContainsKey(index))
				return s_lstStep[index];
			return null;
		}

		public bool ContainsKey(int index)
		{
			return s_lstStep.ContainsKey(index);
		}
		public int Count
		{
			get { return s_lstStep.Count; }
		}

		/// <summary>
		/// 物品Id
		/// </summary>
		public int itemId { get; set; }

		/// <summary>
		/// 前往某项功能的引导步骤id
		/// </summary>
		public List<int> guideIds { get; set; }
	}
}
