/*
 * Holds the guide configuration and the player's guide progress. Event listeners registered in the
 * constructor drive it: Guide_Manager_Init loads the task, step and navigation point configs,
 * fetch_player_info applies the server's progress to the loaded tasks and picks the current task,
 * and Manager_Clear resets the state and removes all three listeners. Progress is applied only to
 * tasks already loaded, so Init must run before LoadNetInfo.
 */
using System;
using System.Collections.Generic;

namespace Base
{
    public class GuideDataManager
    {
        private const string GUIDE_TASK_CONFIG_PATH = "GameConfigGuideTask";
        private const string GUIDE_STEP_CONFIG_PATH = "GameConfigGuideStepdata";
        private const string GUIDE_NAVPOINT_CONFIG_PATH = "GameConfigGuideNavPoint";

        /// <summary>
        /// Tasks keyed by id; the step config attaches its steps to these entries, and LoadNetInfo
        /// writes isEnd and arriveStep into them.
        /// </summary>
        protected Dictionary<int, GuideTaskData> mGuideTaskConfigDict = new Dictionary<int, GuideTaskData>();

        protected List<GuideTaskData> mMatchTaskDict = new List<GuideTaskData>();
        protected Dictionary<String, GuideTaskData> mWaitTaskDict = new Dictionary<String, GuideTaskData>();

        /// <summary>
        /// Navigation points grouped by their Panel name, used by FetchNavPoint.
        /// </summary>
        protected Dictionary<String, List<GuideNavPoint>> mNavPointDict = new Dictionary<String, List<GuideNavPoint>>();


        /// <summary>
        /// Set by LoadNetInfo to an unfinished task; stays as it was if every reported task is
        /// finished.
        /// </summary>
        public GuideTaskData TaskDataNow;

        private bool mIsNetFetch = false;

        public GuideDataManager(LSharpBehavior behavior)
        {
            EventNotificationCenter.GetInstance().AddListener("Guide_Manager_Init", Init);

            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);

            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
        }

        public void Init()
        {
            GuideEventHandler.Instance.Init();

            GuideConfigInit();
        }

        //替代human-back的方式，构建引导数据结构
        protected void GuideConfigInit()
        {
            // Each config file holds its entries in a root array; on a duplicate task id the first
            // entry is kept and later ones are skipped.
            JsonValue json = BJUtility.LoadJsonConfig(GUIDE_TASK_CONFIG_PATH).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                JsonValue data = json.Get(i);
                GuideTaskData guideTaskConfig = new GuideTaskData(data);

                if (!mGuideTaskConfigDict.ContainsKey(guideTaskConfig.id))
                    mGuideTaskConfigDict.Add(guideTaskConfig.id, guideTaskConfig);
            }

            json = BJUtility.LoadJsonConfig(GUIDE_STEP_CONFIG_PATH).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                GuideStepData guideStepConfig = new GuideStepData(json.Get(i));
                // Steps whose id matches no loaded task are dropped, so the task config must load
                // first.
                if (mGuideTaskConfigDict.ContainsKey(guideStepConfig.id))
                    mGuideTaskConfigDict[guideStepConfig.id].Add(guideStepConfig.step, guideStepConfig);
            }

            json = BJUtility.LoadJsonConfig(GUIDE_NAVPOINT_CONFIG_PATH).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                GuideNavPoint point = new GuideNavPoint(json.Get(i));
                if (mNavPointDict.ContainsKey(point.Panel))
                {
                    mNavPointDict[point.Panel].Add(point);
                }
                else
                {
                    List<GuideNavPoint> list = new List<GuideNavPoint>();
                    list.Add(point);
                    mNavPointDict.Add(point.Panel, list);
                }
            }
        }

        public GuideTaskData GetConfigById(int guideId)
        {
            if (!mGuideTaskConfigDict.ContainsKey(guideId))
            {
                return null;
            }

            return mGuideTaskConfigDict[guideId];
        }

        /// <summary>
        /// Calls Fetch with the given parent on each point of the panel; an unknown panel does
        /// nothing.
        /// </summary>
        public void FetchNavPoint(UnityEngine.GameObject parent, string panel)
        {
            if (mNavPointDict.ContainsKey(panel))
            {
                List<GuideNavPoint> navs = mNavPointDict[panel];

                foreach (GuideNavPoint nav in navs)
                {
                    nav.Fetch(parent);
                }
            }
        }

        /// <summary>
        /// Linear search across all panels, returning the first point with the id, or null.
        /// </summary>
        public GuideNavPoint GetNavPoint(int id)
        {
            foreach (List<GuideNavPoint> navs in mNavPointDict.Values)
            {
                foreach (GuideNavPoint nav in navs)
                {
                    if (nav.Id == id)
                    {
                        return nav;
                    }
                }
            }

            return null;
        }

        public void LoadNetInfo(JsonValue json)
        {

            JsonValue info = json.Get("guideInfo");
            for (int i = 0; i < info.GetLength(); i++)
            {
                JsonValue data = info.Get(i);

                int id = data.Get("guideId").GetInt();
                int isEnd = data.Get("guideIsEnd").GetInt();

                // Ids that are not in the loaded config are ignored.
                if (mGuideTaskConfigDict.ContainsKey(id))
                {
                    // Only a guideIsEnd of exactly 1 counts as finished; 0 or any other value
                    // leaves the task open.
                    bool ended = (isEnd == 1 ? true : false);

                    mGuideTaskConfigDict[id].isEnd = ended;

                    if (mGuideTaskConfigDict[id].isEnd)
                        BJDebug.LogCG("GuideId: " + id + " has completed");

                    if (!ended)
                    {
                        int curStep = data.Get("guideStep").GetInt();
                        mGuideTaskConfigDict[id].arriveStep = curStep;
                        // When several unfinished tasks arrive, the last one in the array becomes
                        // TaskDataNow.
                        TaskDataNow = mGuideTaskConfigDict[id];
                    }
                }
            }

            mIsNetFetch = true;
        }

        public GuideTaskData GetTaskData(int id)
        {
            if (mGuideTaskConfigDict.ContainsKey(id))
            {
                return mGuideTaskConfigDict[id];
            }
            return null;
        }

        public bool IsNetFetch()
        {
            return mIsNetFetch;
        }

        public bool HasMatchTask()
        {
            if (mMatchTaskDict.Count > 0)
                return true;

            return false;
        }

        public List<GuideTaskData> MatchDict()
        {
            return mMatchTaskDict;
        }

        public virtual void Clear()
        {
            mIsNetFetch = false;

            mGuideTaskConfigDict.Clear();

            mMatchTaskDict.Clear();
            mWaitTaskDict.Clear();

            // After this the manager no longer reacts to init, clear or player-info events until
            // listeners are added again.
            EventNotificationCenter.GetInstance().RemoveListener("Guide_Manager_Init", Init);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
        }
    }
}
