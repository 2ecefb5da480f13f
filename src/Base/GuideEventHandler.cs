/*
 * Lazily created singleton that turns two global events into guide checks. Init subscribes once to
 * scene start and player level-up; both paths end in GuideManager.OnChangeScene, which re-picks
 * tasks. Level-up only does this on the main scene when it isn't loading, no guide is running and
 * guide data has been fetched. It then waits for the level-up panel to close and closes open UI
 * first.
 */
using UnityEngine;
using System.Collections;
using Base;

namespace Base
{
	public class GuideEventHandler
	{
		static GuideEventHandler mInstance;
		
		public static GuideEventHandler Instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = new GuideEventHandler();
				}
				return mInstance;
			}
		}
		
		/// <summary>
		/// Guards Init so the listeners are added only once.
		/// </summary>
		private bool isInit;
					
		public void Init()
		{
			if (!isInit)
			{
				BJDebug.LogCR("****init guide interface");
				
				isInit = true;
				EventNotificationCenter.GetInstance().AddListener("start_new_scene1", OnChangeScene);
				EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up", OnUpgradeLevel);		
			}
		}
		
		private void OnChangeScene()
		{
			if (!GuideManager.Instance.IsNetFetch())
				return;
			
			GuideManager.Instance.OnChangeScene();
		}
		
		private void OnUpgradeLevel(int preLevel, int curLevel)
		{
			if (!HTSceneManager.GetInstance().IsScene(HTSceneManager.GetInstance().sceneMain) || HTSceneManager.GetInstance().IsLoadingScene())
			{
				return;
			}
			if (GuideController.Instance.IsGuiding())
			{
				return;
			}
			
			if (!GuideManager.Instance.IsNetFetch())
				return;
	
			// The coroutine runs on MainUIController because this class is not a MonoBehaviour and
			// cannot start one itself.
			if (UIManager.GetInstance() != null && !GuideController.Instance.IsGuiding() && MainUIController.Instance != null)
			{
				MainUIController.Instance.StartCoroutine(LevelUpCor());
			}
		}
		
		public IEnumerator LevelUpCor()
		{
			// Polls once per frame until the level-up panel is gone.
			while (LevelUpPanelController.Instance != null)
			{
				yield return null;
			}
			
			// Open UI is closed before the guide re-evaluates tasks.
			UIManager.GetInstance().CloseAllUI(1);
			GuideManager.Instance.OnChangeScene();
		}
	}
}
