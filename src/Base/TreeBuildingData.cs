/*
 * Holds one tree's server state and drives its growth cycle. The countdown to EndTime, the count
 * of finished harvests and an optional helper together decide the TreesState. OnStart recomputes
 * countdown and state, restarts the tick timer while the tree grows, and shows the matching
 * growth-phase model. Each state change refreshes the tip and, through onChange, moves the tree's
 * environment and development totals. The operations apply reaps, help marks, revival, uprooting
 * and speed-ups locally, and ReapRight or ReapError then settle a reap with the server's answer.
 */
using UnityEngine;

namespace Base
{
    #region Enum

    public enum TreesState
    {
        Growing = 0, // 生长中
        FeignDeath, // 假死 需要帮助
        WaitLive,   // 等待活体移入
        Reap, // 成活可收获
        Die, // 假死后没人帮助
        Uproot, // 铲除

    }

    #endregion

    public class TreeBuildingData : BuildingData
    {
        #region member


        public bool IsHelp { get; private set; }
        public long EndTime { get; private set; }
        public int CountDown { get; private set; }
        int finishTimes;

        TreesState current;
        public TreesState Current
        {
            get { return current; }
            private set
            {
                // Only a real change refreshes the tip and fires onChange, so repeated
                // RefreshState calls with the same result do nothing.
                if (current != value)
                {
                    current = value;
                    build.ShowTip(true);
                    if (onChange != null)
                    {
                        onChange();
                    }
                }
            }
        }
        /// <summary>
        /// Set while a revival request is pending, so another tap doesn't send a second one. It is
        /// cleared on failure or after the revival finishes.
        /// </summary>
        public bool PrepareLive;

        // 静态信息
        private ResourcesConfig resConfig;
        public ResourcesConfig ResConfig
        {
            get
            {
                if (resConfig == null)
                {
                    // Uses the first resource id of the building config and caches the result.
                    int resId = build.config.AllRes[0];
                    resConfig = ResourcesManager.Instance.GetResourcesConfigById(resId);
                }
                return resConfig;
            }
        }

        public KnapsackItem UprootItem
        {
            get
            {
                // Dead trees cost the special item to uproot, and trees still waiting for help
                // cost the normal item. Other states have no uproot cost.
                if (Current == TreesState.Die)
                {
                    return build.config.SpecialItem;
                }
                else if (Current == TreesState.FeignDeath)
                {
                    return build.config.NormalItem;
                }
                return null;
            }
        }

        public BasePlayerInfo playerInfo = new BasePlayerInfo();
        /// <summary>
        /// The contribution last pushed to EnvManager, kept so RefreshEnv can subtract it before
        /// adding the new one.
        /// </summary>
        private int env = 0;
        private int develop = 0;

        #endregion
        public EventNotificationCenter.Callback<TreeBuildingData> onTick;
        public EventNotificationCenter.Callback onChange;
        public TreeBuildingData(Building b, BuildingInfo info)
            : base(b, info)
        {

            Init(info.InfoJson);
            for (int i = 1; i < 5; i++)
            {
                Hide(i, false);
            }
        }


        private void Init(JsonValue json)
        {
            IsHelp = json.Get("isHelp").GetBoolean();
            EndTime = json.Get("endTime").GetLong();
            finishTimes = json.Get("finishTimes").GetInt();
            playerInfo.GpId = json.Get("gpid").GetString();
            playerInfo.Name = json.Get("name").GetString();
            playerInfo.Icon = json.Get("icon").GetString();
            playerInfo.Level = json.Get("level").GetInt();
        }

        public void ResetInfo(JsonValue buildJson)
        {
            Load(buildJson);
            Init(InfoJson);
            for (int i = 1; i < 5; i++)
            {
                Hide(i, false);
            }
            // Forgets the shown phase so that Show turns a phase model back on, since all four
            // models were just hidden.
            backGrowPhase = -1;
            OnStart();
        }
        Task task;
        private int backGrowPhase = -1;
        public void OnStart()
        {
            CalculateTime();
            RefreshState();
            if (Current == TreesState.Growing && CountDown > 0)
            {
                // Stops any running timer first, so a repeated OnStart never leaves two timers
                // decrementing CountDown.
                if (task != null)
                {
                    task.Stop();
                    task = null;
                }

                task = build.CreateTimeTask(0, 1, OnTick);
                task.Start();
            }

            Show(GetGrowPhase());

            env = (build.bd as TreeBuilding).GetEnvironment(this);
            develop = (build.bd as TreeBuilding).GetDevelop(this);
            // RefreshEnv is added only while onChange has no subscriber, so repeated OnStart calls
            // don't stack it.
            if (onChange == null)
            {
                onChange += RefreshEnv;
            }
        }

        private void CalculateTime()
        {
            // Time left, never below zero. Example: EndTime 1000 and now 940 give 60, while now
            // 1100 gives 0.
            CountDown = Mathf.Max(0, (int)(EndTime - GameManager.GetInstance().GetCurrentTime()));
        }

        private bool OnTick()
        {
            --CountDown;
            if (onTick != null)
            {
                onTick(this);
            }

            RefreshState();

            Show(GetGrowPhase());

            return CountDown > 0;
        }

        private void RefreshState()
        {
            if (CountDown > 0)
            {
                Current = TreesState.Growing;
            }
            else
            {
                // Example with NormalGrowTimes 3 and HelpGrowTimes 2, at zero countdown.
                // finishTimes of 1, 2 or 4 gives Reap. finishTimes of 3 gives Reap only if EndTime
                // is set again, as after a revival; otherwise it gives FeignDeath, or WaitLive
                // once a helper is recorded. finishTimes of 5 or more gives Die.
                if (finishTimes != build.config.NormalGrowTimes
                    ||
                    (finishTimes == build.config.NormalGrowTimes && EndTime > 0))
                {
                    if (finishTimes < (build.config.NormalGrowTimes + build.config.HelpGrowTimes))
                    {
                        Current = TreesState.Reap;
                        return;
                    }
                }
                
                if (finishTimes == build.config.NormalGrowTimes)
                {
                    if (playerInfo == null || string.IsNullOrEmpty(playerInfo.GpId))
                    {
                        Current = TreesState.FeignDeath;
                    }
                    else
                    {
                        Current = TreesState.WaitLive;
                    }
                }
                else
                {
                    Current = TreesState.Die;
                }
                
            }
        }

        private void RefreshEnv()
        {
            int currentEnv = (build.bd as TreeBuilding).GetEnvironment(this);
            if (env != currentEnv)
            {
                // Subtracts the old contribution and adds the new one. Example: a ripe tree worth
                // 5 that dies goes -5 then +0, while its development rises from 0 to the config's
                // value.
                EnvManager.Instance.AddEnvironment(env * -1);
                EnvManager.Instance.AddEnvironment(currentEnv);
                env = currentEnv;
            }

            int newDevelop = (build.bd as TreeBuilding).GetDevelop(this);
            if (develop != newDevelop)
            {
                EnvManager.Instance.AddDevelop(develop * -1);
                EnvManager.Instance.AddDevelop(newDevelop);
                develop = newDevelop;
            }
        }

        #region 效果

        private void Show(int growPhase)
        {
            if (backGrowPhase != growPhase)
            {
                if (backGrowPhase > -1)
                {
                    Hide(backGrowPhase, false);
                }
                Hide(growPhase, true);
                backGrowPhase = growPhase;
            }
        }

        private void Hide(int growPhase, bool state)
        {
            // Phase models are children of tree_effect named by their number, so a missing child
            // is simply skipped.
            Transform grow = build.Model.transform.FindChild("tree_effect").Find("" + growPhase);
            if (grow != null)
                grow.gameObject.SetActive(state);
        }

        private int GetGrowPhase()
        {
            int growPhase = 0;
            if (Current == TreesState.Growing)
            {
                // Example with ProduceTime 600: a CountDown of 400 shows phase 1, and 300 or less
                // shows phase 2.
                growPhase = CountDown > ResConfig.ProduceTime * 0.5f ? 1 : 2;
            }
            else if (Current == TreesState.Reap)
            {
                growPhase = 3;
            }
            else
            {
                growPhase = 4;
            }

            return growPhase;
        }
        #endregion
        #region 操作

        public void HelpMe()
        {
            IsHelp = true;

            build.ShowTip(true);
        }

        public void UnHelpMe()
        {
            IsHelp = false;
            build.ShowTip(true);
        }

        public void SetHelperInfo(string gpid, int level, string name, string icon)
        {
            playerInfo.GpId = gpid;
            playerInfo.Level = level;
            playerInfo.Name = name;
            playerInfo.Icon = icon;
            // Recording a helper turns a FeignDeath tree into WaitLive.
            RefreshState();
        }

        public void Resurrection(long nextEndTime)
        {
            EndTime = nextEndTime;

            EffectHelper.Create("kushu_effect", build.Model.transform.Find("tree_effect"));

            // OnStart runs after a short timer delay in WaitStart, which returns false. The new
            // EndTime makes the tree grow again, and because finishTimes stays at the normal count
            // it later ripens for the help grows.
            build.CreateTimeTask(0, 0.5f, WaitStart).Start();
        }

        private bool WaitStart()
        {
            EffectHelper.Create("xinshu_effect", build.Model.transform.FindChild("tree_effect").position, 2);
            OnStart();
            PrepareLive = false;
            return false;
        }

        public bool AllowUpRoot()
        {
            return Current != TreesState.Growing && Current != TreesState.Reap;
        }

        public bool AllowHelp()
        {
            return Current == TreesState.FeignDeath && !IsHelp;
        }

        public void Uproot()
        {
            // The cost is charged before the state changes, because UprootItem reads Current and
            // gives null once it is Uproot.
            RewardManager.Instance.ProcessCurrency(null, RuleInfo<CostInfo>.Create(UprootItem), null, null);
            // This change fires onChange, so RefreshEnv removes the tree's development before the
            // building is destroyed.
            Current = TreesState.Uproot;
            BuildingManager.Instance.RemoveBuilding(build);
            build.DestryBuild();
        }

        public void Reap()
        {
            EffectHelper.Create("tree_reap_effect", build.transform.position, 2f);
            AudioManager.Instance.PlaySound("farm_reap", build.gameObject);
            // Counted locally before the server answers, and ReapError takes it back. Example with
            // NormalGrowTimes 3 and HelpGrowTimes 2: going from 2 to 3 clears the countdown so the
            // tree waits for help, while going from 1 to 2 starts a new ProduceTime countdown.
            ++finishTimes;
            if (finishTimes == build.config.NormalGrowTimes || finishTimes == (build.config.NormalGrowTimes + build.config.HelpGrowTimes))
            {
                EndTime = 0;
                CountDown = 0;
                
            }
            else
            {
                CountDown = ResConfig.ProduceTime;
            }

            if (task != null)
            {
                task.Stop();
            }

            RefreshState();
            Show(GetGrowPhase());
            TweenPanelController.Instance.Init(ResConfig.Reward, build.transform);
        }

        public long GetNextEndTime(long operatorTime)
        {
            long nextEndTime = 0;
            // Same rule as Reap, read after Reap has raised finishTimes. There is no next end time
            // when the tree has just reached the normal or the normal-plus-help count.
            if (finishTimes == build.config.NormalGrowTimes || finishTimes == (build.config.NormalGrowTimes + build.config.HelpGrowTimes))
            {
                nextEndTime = 0;
            }
            else
            {
                nextEndTime = operatorTime + ResConfig.ProduceTime;
            }
            return nextEndTime;
        }

        public void ReapRight(long nextEndTime)
        {
            EndTime = nextEndTime;
            OnStart();
            RewardManager.Instance.ProcessCurrency(ResConfig.Reward, null);
            TaskEventManager.Instance.OnReap(build.ID);
            // resConfig is already filled here, because ResConfig was read two lines above.
            TaskEventManager.Instance.OnReapResources(resConfig.Id, resConfig.ProduceNum);
        }

        public void ReapError()
        {
            // Undoes the count from Reap and rebuilds the state and timer from EndTime.
            --finishTimes;
            OnStart();
        }

        public void Fast(int fastType)
        {
            if (fastType == 0)
            {
                EndTime = GameManager.GetInstance().GetCurrentTime();
            }
            else
            {
                // Fertilizer moves the end time earlier by fertilizerReduceTime minutes, clamped
                // at zero. Example: a value of 30 takes 1800 off EndTime.
                int times = (int)EndTime - GameConfigValuesManager.Instance.GetIntValue("fertilizerReduceTime") * 60;
                EndTime = Mathf.Max(0, times);
            }

            OnStart();
        }
        #endregion
    }
}
