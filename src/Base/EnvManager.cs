/*
 * Keeps the player's environment and development numbers and turns them into a productivity factor
 * by matching them against a table of tiers loaded from config. Event-center messages drive it:
 * initialization loads and sorts the tiers, a player-info fetch seeds the environment value, and
 * the clear messages either reset the numbers or tear the manager down. AddEnvironment and
 * AddDevelop recompute Productivity, whose setter raises onChange. GetNextEnv and
 * GetNextProductivity read the tier just above the matched one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base{
    public class EnvManager:LMonoBehaviour{
	    private const string CONFIG_ENVIRONMENT_PATH = "GameConfigEnvironment";
	    public static EnvManager Instance;

	    private int envValue;
	    private int envAdd;
	
	    /// <summary>
	    /// Applies envAdd as a percentage bonus and truncates: envValue 250 with envAdd 20 gives
	    /// (int)(250 * 1.2) = 300.
	    /// </summary>
	    public int EnvResult{
		    get {
                return (int)(envValue * ((float)envAdd / 100f + 1f));
            }
	    }

        public int Develop { get; private set; }
        private List<EnvConfig> environmentConfigList = new List<EnvConfig>();
        private int currentIndex;
        private float productivity;
	    public float Productivity{
		    get{
                return productivity;
            }
	
		    // Only a change larger than float.Epsilon stores the value and raises onChange, so
		    // landing on the same tier again notifies no one.
		    private set{
			    if(Mathf.Abs(productivity-value)>float.Epsilon)
			    {
				    productivity = value;
                    if (onChange != null)
                    {
                        onChange(Productivity);
                    }
			    }
 
		    }
	    }

        public EventNotificationCenter.Callback<float> onChange = null;

        /// <summary>
        /// Stays 0 when the config has no entries; otherwise the first entry seeds it and the loop
        /// keeps the smallest.
        /// </summary>
        float minProductivity = 0f;
	    /// <summary>
	    /// Clear removes exactly these handlers, so the two lists must change together.
	    /// </summary>
	    public EnvManager(LSharpBehavior behavior):base(behavior)
	    {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearInfo);
            EventNotificationCenter.GetInstance().AddListener("visit_info_clear", ClearInfo);
	    }
	
	    private void InitConfig()
	    {
		
		    JsonValue config = BJUtility.LoadJsonConfig(CONFIG_ENVIRONMENT_PATH).Get("root");
		    bool isFirst = false;
		    for(int i = 0,length = config.GetLength();i<length;i++)
		    {
			    EnvConfig envConfig = new EnvConfig();
			    envConfig.Load(config.Get(i));
			    environmentConfigList.Add(envConfig);
			    if(isFirst==false)
			    {
				    isFirst=true;
				    minProductivity = envConfig.Productivity;
			    }
			    minProductivity = Mathf.Min(minProductivity,envConfig.Productivity);
		    }
		
		    // Sorts by productivity, highest first, so index 0 is the best tier and currentIndex-1
		    // is the next better one.
		    environmentConfigList.Sort(delegate(EnvConfig left, EnvConfig right) {
                return right.Productivity.CompareTo(left.Productivity);
            });
	    }
	
	    private void LoadNetInfo(JsonValue json)
	    {
		    // The environment value comes from the game config value, not from the json, whose env
		    // and dev fields are only logged.
		    this.envValue = GameConfigValuesManager.Instance.GetIntValue("environmentValue");
            Productivity = CalculateProductivity();
            BJDebug.LogCG(this, string.Format("Env:{0},Develop:{1}", json.Get("env").GetInt(), json.Get("dev").GetInt()));
	    }
	   
	    public void AddEnvironment(int num)
	    {
		    if(num==0) return;
		    this.envValue+=num;
            Productivity = CalculateProductivity();
            if (TaskEventManager.Instance != null) {
                TaskEventManager.Instance.OnEnvChange();
            }
	    }
	
	    public void AddDevelop(int num)
	    {
		    if(num==0) return;
		    Develop+=num;
		    Productivity = CalculateProductivity();
	    }

        private float CalculateProductivity()
	    {
		    // Takes the first matching tier in sorted order, which is the highest productivity
		    // whose Equal accepts the current EnvResult and Develop. With no match, currentIndex
		    // becomes -1 and the minimum is returned.
		    foreach(EnvConfig config in environmentConfigList)
		    {
			    if(config.Equal(EnvResult,Develop))
			    {
				    currentIndex = environmentConfigList.IndexOf(config);
				    return config.Productivity;
			    }
		    }
		    currentIndex = -1;
		    return minProductivity;
	    }
	
	    public int GetNextEnv()
	    {
		    // Index 0 (already the best tier) and -1 (no match) both fall through to int.MaxValue,
		    // which the panel treats as no next tier. Example: with tiers sorted 1.5, 1.2, 1.0 and
		    // currentIndex 2, this reads the env value of the 1.2 tier for the current Develop.
		    if(currentIndex>0 && environmentConfigList.Count>0)
		    {
			    return environmentConfigList[currentIndex-1].GetEnvValue(Develop);
		    }
            return int.MaxValue;
	    }
	
	    public float GetNextProductivity()
	    {
		    if(currentIndex>0 && environmentConfigList.Count>0)
		    {
			    return environmentConfigList[currentIndex-1].Productivity;
		    }
            return minProductivity;
	    }
	
	    /// <summary>
	    /// Drops the singleton, listeners and tiers; InitConfig must run again before any tier can
	    /// match.
	    /// </summary>
	    private void Clear() {
		    Instance = null;
            onChange = null;
		    this.environmentConfigList.Clear();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init",  InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear",Clear);
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearInfo);
            EventNotificationCenter.GetInstance().RemoveListener("visit_info_clear", ClearInfo);
	    }
	    
	    /// <summary>
	    /// Resets only the inputs; Productivity and currentIndex keep their values until the next
	    /// Add call or player-info fetch.
	    /// </summary>
	    private void ClearInfo() {
		    envValue = 0;
		    Develop = 0;
	    }
    }
}
