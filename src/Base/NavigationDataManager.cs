/*
 * Singleton that loads the navigation config tables and starts a navigation. On Manager_Init only
 * the path table is loaded into s_lstStep, keyed by step id. The item table fills s_lst only when
 * NavigationInit is called. Both lookups return null for id 0 or a missing id, and log an error
 * for a missing one. StartNav checks a step's conditions with tips enabled and, if they pass,
 * opens its UI path.
 */
using System.Collections.Generic;

namespace Base
{
	/// <summary>
	/// 道具导航管理器
	/// </summary>
	public class NavigationDataManager:LMonoBehaviour
	{
		public static NavigationDataManager Instance;
		
		private const string NAVIGATION_CONFIG = "GameConfigGuideItem";

		private const string NAVIGATION_CONFIG_PATH = "GameConfigGuideItemPath";
		

		private Dictionary<int,NavigationData> s_lst = new Dictionary<int,NavigationData>();
		
		private Dictionary<int,NavigationStepData> s_lstStep = new Dictionary<int,NavigationStepData> ();
		
		public NavigationDataManager(LSharpBehavior behavior): base(behavior)
		{
			Instance = this;
			EventNotificationCenter.GetInstance().AddListener("Manager_Init",Init);
			EventNotificationCenter.GetInstance().AddListener("Manager_Clear",Clear);
		}

		public void Init()
		{
			NavigationStepInit ();
		}

		public void Clear()
		{
			Instance = null;
			s_lst.Clear ();
			s_lstStep.Clear ();
		}

		/// <summary>
		/// 道具导航初始化
		/// </summary>
		public void NavigationInit()
		{
			JsonValue jsonValue = BJUtility.LoadJsonConfig(NAVIGATION_CONFIG).Get("root");
			for (int i =0; i< jsonValue.GetLength();i++)
			{
				NavigationData config = new NavigationData(jsonValue.Get(i)); 
				// For duplicate itemIds the first row is kept and later ones only produce a
				// warning; NavigationStepInit does the same for step ids.
				if(!s_lst.ContainsKey(config.itemId))
				{
					s_lst.Add(config.itemId,config);
				}
				else
				{
					BJDebug.LogWarning("配置异常，重复添加itemId:"+config.itemId);
				}
			}
		}

		/// <summary>
		///导航路径配置初始化
		/// </summary>
		public void  NavigationStepInit()
		{
			JsonValue jsonValue = BJUtility.LoadJsonConfig(NAVIGATION_CONFIG_PATH).Get("root");
			for (int i =0; i< jsonValue.GetLength();i++)
			{
				NavigationStepData data = new NavigationStepData(jsonValue.Get(i)); 
				if(!s_lstStep.ContainsKey(data.id))
				{
					s_lstStep.Add(data.id,data);
				}
				else
				{
					BJDebug.LogWarning("配置异常，重复添加id:"+data.id);
				}
			}
		}

		public NavigationStepData GetNavPathConfig(int id)
		{
			if(id == 0)
			{
				return null;
			}
			// A missing key throws from the indexer; the exception is caught and logged, and the
			// method falls through to return null.
			try
			{
				NavigationStepData data = s_lstStep[id];
				return data;
			}	
			catch
			{
				BJDebug.LogError("【id:】"+id);
			}
			return null;
		}

		public NavigationData GetNavDataConfig(int itemId)
		{
			if(itemId==0)
			{
				return null;
			}
			try
			{
				NavigationData data = s_lst[itemId];
				return data;
			}
			catch
			{
				BJDebug.LogError("【id:】"+itemId);

			}
			return null;
		}

		public Dictionary<int,NavigationData> GetNavLst()
		{
			return s_lst;
		}
		
		public Dictionary<int,NavigationStepData> GetNavPathList()
		{
			return s_lstStep;
		}
		/// <summary>
		/// 每个道具对应的路径数据,一个道具有可能存在多个路径
		/// </summary>
		public Dictionary<int,NavigationStepData> GetNavPathListByGroupId(int groupId)
		{
			// A linear scan over all steps that builds a new dictionary, keyed by step id, on
			// every call.
			Dictionary<int,NavigationStepData> dic = new Dictionary<int, NavigationStepData>();
			foreach(NavigationStepData stepData in s_lstStep.Values){
				if(stepData.btnGroupId  == groupId)
				{
					dic.Add(stepData.id,stepData);
				}
			}
			return dic;
		}

		public void StartNav(NavigationStepData data)
		{
			if (data == null)return;
			string path = data.path;
			// IsFulfil returns false when conditionConfig is null, so a step with no
			// ConditionConfig assigned does not open its page.
			bool isFulfil = GuideCondition.IsFulfil(data.conditionConfig, true);

			//模块打开
			if (isFulfil && !string.IsNullOrEmpty(path))
			{
				NavigationManager.Instance.OpenPage(path);
			}
		}
	}

}
