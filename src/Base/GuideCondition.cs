/*
 * Reads a guide step's conditions from a config row and checks them against the player's current
 * state. ConditionConfig parses level, storyId, buildingId and two nested JSON fields.
 * GuideCondition.IsFulfil checks the level first and then the bag items. When isTip is true, each
 * check can show a weak tip on failure.
 */
namespace Base
{
	public class ConditionConfig
	{
		public int level { get; set; }
		public int storyId { get; set; }
		public string buildingId { get; set; }
		public JsonValue bagItemInfo { get; set; }
		public JsonValue heroEquipment { get; set; }

		public ConditionConfig(JsonValue json)
		{
			level = json.Get("level").GetInt();
			storyId = json.Get("storyId").GetInt();
			buildingId = json.Get("buildingId").GetString();
			// bagItemInfo and heroEquipment hold JSON as text inside the row, so each one is
			// parsed a second time into a JsonValue.
			bagItemInfo = JsonUtility.ToObjectFromJS(json.Get("bagItemInfo").GetString());
			heroEquipment = JsonUtility.ToObjectFromJS(json.Get("heroEquipment").GetString());
		}
	}

	public class GuideCondition
	{
		public GuideCondition()
		{
		}

		/// <summary>
		/// 前置任务
		/// </summary>
		/// <param name="TaskData"></param>
		/// <returns></returns>
		public static bool IsFulfil(ConditionConfig TaskData, bool isTip)
		{
			// A null config counts as not fulfilled, not as having no conditions.
			if (TaskData == null) return false;
			// && short-circuits: when the level is not met, the bag is never checked, so at most
			// one tip appears.
			if(IsLevel(TaskData.level,isTip) && IsBagItemInfo(TaskData.bagItemInfo, isTip))
			{//背包
				return true;
			}
			return false;
		}
		/// <summary>
		/// 前置任务
		/// </summary>
		/// <param name="TaskData"></param>
		/// <returns></returns>
		public static bool IsFulfil(ConditionConfig TaskData)
		{
			return IsFulfil(TaskData, false);
		}
		/// <summary>
		/// 检查等级条件
		/// </summary>
		/// <param name="level"></param>
		/// <param name="isTip">不满足时是否弹出TIP</param>
		/// <returns></returns>
		public static bool IsLevel(int level, bool isTip)
		{
			BJDebug.Log("IsLevel:" + level);
			int role_level = PlayerLevelManager.Instance.GetCurrentLevel();
			// With a required level of 10, a player at level 12 passes, while a player at level 9
			// fails and may see the "no_level" tip.
			if (role_level >= level) return true;
			if(isTip) BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("no_level"));
			return false;
		}

		/// <summary>
		/// 检查背包道具信息
		/// </summary>
		/// <param name="json"></param>
		/// <param name="isTip">不满足时是否弹出TIP</param>
		/// <returns></returns>
		public static bool IsBagItemInfo(JsonValue json, bool isTip)
		{
			BJDebug.Log("IsBagItemInfo:" + JsonUtility.ToString(json));
			// The value is an array of {type, num} entries. An empty array skips the loop and
			// passes. The first entry the knapsack cannot cover stops the check.
			for (int i = 0; i < json.GetLength(); i++)
			{				
				KnapsackItem item = KnapsackItem.Create(json.Get(i).Get("type").GetInt(), json.Get(i).Get("num").GetInt());
				if (!KnapsackManager.Instance.IsItemEnough(item))
				{
					if(isTip) BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("bag_not_have_tip"));
					return false;
				}
			}
			return true;
		}
	}
}
