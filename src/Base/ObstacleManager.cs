/*
 * Loads the obstacle type table on Manager_Init and keeps a registry of live Obstacle objects.
 * Obstacles add themselves when built and remove themselves once cleared. The registry is emptied
 * when player or visit info is cleared, while configs last until Manager_Clear. OnDragBuild
 * switches colliders on every registered obstacle.
 */
using Base;
using System.Collections.Generic;

namespace Base
{
    public class ObstacleManager : LMonoBehaviour
    {
        const string CONFIG_CLEAROBSTACLE_PATH = "GameConfigClearObstacle";

        public static ObstacleManager Instance;

        /// <summary>
        /// Obstacle configs by ID. Add throws if the table repeats an id or InitConfig runs twice
        /// without Clear.
        /// </summary>
        private Dictionary<int, ObstacleConfig> obstacleConfigList = new Dictionary<int, ObstacleConfig>();

        private List<Obstacle> mObstacleList = new List<Obstacle>();


        public ObstacleManager(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().AddListener("visit_info_clear", ClearPlayerInfo);

            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        void InitConfig()
        {
            JsonValue json = BJUtility.LoadJsonConfig(CONFIG_CLEAROBSTACLE_PATH);
            JsonValue jsonList = json.Get("root");
            for (int i = 0, l = jsonList.GetLength(); i < l; i++)
            {
                ObstacleConfig config = new ObstacleConfig(jsonList.Get(i));
                obstacleConfigList.Add(config.ID, config);
            }
        }

        /// <summary>
        /// Empties only the live registry. Configs stay loaded for the next player or visit.
        /// </summary>
        private void ClearPlayerInfo()
        {
            mObstacleList.Clear();
        }

        private void Clear()
        {
            // Drops the static Instance and removes every listener, including this one.
            Instance = null;
            obstacleConfigList.Clear();
            mObstacleList.Clear();

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
            EventNotificationCenter.GetInstance().RemoveListener("visit_info_clear", ClearPlayerInfo);

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        public ObstacleConfig GetConfig(int id)
        {
            // Throws KeyNotFoundException for an id that is not in the table.
            return obstacleConfigList[id];
        }

        /// <summary>
        /// 注册方法
        /// </summary>
        public void AddObstacle(Obstacle obstacle)
        {
            mObstacleList.Add(obstacle);
        }
        
        /// <summary>
        /// 去除方法
        /// </summary>
        public void RemoveObstacle(Obstacle obstacle)
        {
            // Called from Obstacle._ClearAnim before the object is destroyed, so later OnDragBuild
            // calls skip it.
            mObstacleList.Remove(obstacle);
        }


        /// <summary> 
        ///拖拽扫堂的碰撞关闭打开
        /// </summary>
        public void OnDragBuild(bool colliderStatus)
        {
            if (mObstacleList == null)
            {
                BJDebug.LogCG(">>>>>>>>>>>>>ObstacleManager.Instance.OnDragBuild:  NULL");
            }
            // Sets the BoxCollider enabled state of every registered obstacle to colliderStatus,
            // for example false while a building is dragged. Each obstacle must have a
            // BoxCollider.
            foreach (Obstacle item in mObstacleList)
            {
                item.GetComponent<UnityEngine.BoxCollider>().enabled = colliderStatus;
            }
        }



    }
}
