/*
 * Holds the state of a role building: its level, the current job with end time and countdown, and
 * the task offers keyed by id. The constructor restores all three from the building's saved JSON,
 * and OnStart then resumes the countdown or picks the animation for the restored state.
 * StartWork(job, time) begins a job, a repeating task runs OnTick until the end time passes and
 * the state turns Finish, and Complete marks the offer used and returns to Idle. Every state
 * change goes through Current, which updates the effect, calls onChange and broadcasts
 * ui_hit_event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// One task offer read from a taskInfo entry; IsUsed is set by RoleBuildingData.Complete when
    /// the job with this id finishes.
    /// </summary>
    public class RoleWorkInfo
    {
        public bool IsUsed;

        public RoleWorkInfo(JsonValue json)
        {
            this.ID = json.Get("workId").GetInt();
            // Cost and Reward are built from the whole entry object, while ToJson writes them
            // under costInfo and rewardInfo keys.
            this.Cost = RuleInfo<CostInfo>.Create(json);
            this.Reward = RuleInfo<RewardInfo>.Create(json);
            this.AddRate = json.Get("addRate").GetInt();
        }

        public int ID { get; private set; }

        public CostInfo Cost { get; private set; }

        public RewardInfo Reward { get; private set; }

        public int AddRate { get; private set; }

        public JsonValue ToJson()
        {
            JsonValue json = new JsonValue();
            json.Add("workId", this.ID);
            json.Add("costInfo", this.Cost.ToJson());
            json.Add("rewardInfo", this.Reward.ToJson());
            json.Add("addRate", this.AddRate);
            return json;
        }
    }

    public class RoleBuildingData: BuildingData
    {
        public EventNotificationCenter.Callback onChange;
        public EventNotificationCenter.Callback<int> onUpgrade;

        private int workID;
        /// <summary>
        /// True until task offers have been loaded; ClearTaskInfo sets it again without emptying
        /// workInfoDic.
        /// </summary>
        private bool needRefresh = true;
        private RoleState current;
        private UIHitData hitData;
        private Task timeTask;

        public Dictionary<int, RoleWorkInfo> workInfoDic = new Dictionary<int, RoleWorkInfo>();

        public RoleBuildingData(Building b, BuildingInfo info):base(b, info)
        {
            BJDebug.LogCG(this, JsonUtility.ToString(info.InfoJson));
            this.hitData = new UIHitData(UIHitType.Role, b.config.Id, b.gameObject, () => b.OnTap(null));
            // A missing or zero roleLevel becomes level 1.
            this.Level = Mathf.Max(1, info.InfoJson.Get("roleLevel").GetInt());
            if(!info.InfoJson.Get("jobInfo").IsNull())
            {
                this.WorkID = info.InfoJson.Get("jobInfo").Get("jobId").GetInt();
                this.EndTime = info.InfoJson.Get("jobInfo").Get("endTime").GetLong();
                // A saved job whose end time has passed restores straight to Finish with CountDown
                // 0; otherwise the countdown is the remaining time.
                if(this.EndTime > GameManager.GetInstance().GetCurrentTime())
                {
                    this.CountDown = (int)(EndTime - GameManager.GetInstance().GetCurrentTime());
                    this.Current = RoleState.Work;
                }
                else
                {
                    this.CountDown = 0;
                    this.Current = RoleState.Finish;
                }
            }
            else
            {
                this.Current = RoleState.Idle;
            }

            JsonValue taskJson = info.InfoJson.Get("taskInfo");
            if (taskJson != null)
            {
                for (int i = 0; i < taskJson.GetLength(); i++)
                {
                    RoleWorkInfo workInfo = new RoleWorkInfo(taskJson.Get(i));
                    this.workInfoDic[workInfo.ID] = workInfo;
                }
                // needRefresh stays true when taskInfo is present but empty.
                if(this.workInfoDic.Count > 0)
                {
                    this.needRefresh = false;
                }
            }
        }

        public int Level
        {
            get; 
            private set;
        }

        //职业ID
        public int WorkID
        {
            get { return this.workID; }
            // WorkConfig is looked up only for a non-zero id, so setting WorkID to 0 in Complete
            // leaves the previous WorkConfig in place.
            private set
            { 
                if(this.workID != value)
                {
                    this.workID = value;
                    if(this.workID != 0)
                    {
                        this.WorkConfig = RoleWorkManager.Instance.GetConfig(this.workID);
                    }
                }
            }
        }

        public RoleWorkConfig WorkConfig
        {
            get; 
            private set;
        }

        //任务开始时间
        public long StartTime
        {
            // EndTime minus the config's LimitTime; when EndTime is 0, as after Complete or with
            // no saved job, this is 0 or negative.
            get { return this.EndTime - (WorkConfig != null ? WorkConfig.LimitTime : 0); }
        }

        //任务完成时间
        public long EndTime
        {
            get; 
            private set;
        }

        //倒计时
        public int CountDown
        {
            get;
            private set;
        }

        //角色状态
        public RoleState Current
        {
            get { return this.current; }
            // Side effects run only on a real change: the effect shows the new state, onChange
            // fires, and ui_hit_event is broadcast with true exactly when the new state is Idle.
            private set
            {
                if(this.current != value)
                {
                    this.current = value;
                    this.ShowBuild();
                    if(this.onChange != null)
                    {
                        this.onChange();
                    }
                    EventNotificationCenter.GetInstance().Broadcast<UIHitData, bool>("ui_hit_event", this.hitData, 
                        this.current == RoleState.Idle);
                }
            }
        }

        public bool IsMaxLevel
        {
            get
            {
                return this.Level >= build.config.GetRoleMaxLevel();
            }
        }

        public void OnStart()
        {
            if(this.Current == RoleState.Work)
            {
            	this.StartWork();
            }
            else if(this.Current == RoleState.Idle)
            {
                build.PlayLoopAnimation("idle");
            }
            else
            {
                build.PlayLoopAnimation("finish");
            }
        }


        public void StartWork(int job, long time)
        {
            // A job starts only when none is set and StartTime is not positive, which holds after
            // construction without jobInfo or after Complete; otherwise the call is ignored.
            // CountDown starts at the full LimitTime and is recomputed from EndTime on the first
            // OnTick.
            if(this.workID <= 0 && this.StartTime <= 0)
            {
                this.WorkID = job;	
                this.EndTime = time;
                this.CountDown = this.WorkConfig.LimitTime;

                this.Current = RoleState.Work;
                this.StartWork();	//从头播放动画
            }
        }

        private void StartWork()
        {
            // No tick task is created when CountDown is zero or negative.
            if (this.CountDown > 0)
            {
                this.timeTask = build.CreateTimeTask(0, 1, this.OnTick);
                this.timeTask.Start();
                build.PlayLoopAnimation(this.WorkConfig.AniName, null, () => {
                    // The optional effect prefab is named from the config's BuildID and AniName
                    // joined by an underscore, and is created only if that resource exists.
                    string url = string.Format("{0}_{1}", this.WorkConfig.BuildID, this.WorkConfig.AniName);
                    if (ioo.resourceManager.ContainsRes(url, ".prefab"))
                    {
                        GameObject obj = EffectHelper.Create(url, (build.effect as RoleEffect).GetWorkTrans(), 0);
                    }
                });
            }
        }

        //更新任务
        public void LoadTaskInfo(JsonValue taskJson)
        {
            BJDebug.LogCR(this, JsonUtility.ToString(taskJson));
            // Entries with matching ids are replaced, while offers whose ids are absent from
            // taskJson stay in workInfoDic.
            this.ClearTaskInfo();
            this.needRefresh = false;
            for(int i = 0, max = taskJson.GetLength(); i < max; i++)
            {
                RoleWorkInfo workInfo = new RoleWorkInfo(taskJson.Get(i));
                BJDebug.LogCR(this, workInfo.ID + string.Empty);
                this.workInfoDic[workInfo.ID] = workInfo;
            }  
        }

        public bool HasTaskInfo()
        {
            // Offers count as ready only after a load and when there are at least as many as the
            // level, e.g. level 3 with 2 offers returns false.
            return !this.needRefresh && this.workInfoDic.Count >= this.Level;
        }

        public RoleWorkInfo GetRoleWorkInfo(int taskID)
        {
            return this.workInfoDic.ContainsKey(taskID) ? this.workInfoDic[taskID] : null;
        }

        public void ClearTaskInfo()
        {
            this.needRefresh = true;
        }

        #region 特效

        private void ShowBuild()
        {
            (build.effect as RoleEffect).Show(this.Current);
            build.ShowTip(true);
        }

        #endregion

        public void Complete(bool flash)
        {
            // Marks the finished job's offer as used before WorkID is reset to 0.
            if(this.workInfoDic.ContainsKey(this.workID))
            {
                this.workInfoDic[this.workID].IsUsed = true;
            }

            this.WorkID = 0;
            this.EndTime = 0;
            if(this.timeTask != null)
            {
                this.timeTask.Stop();
            }
            this.CountDown = 0;
            // After this, HasTaskInfo returns false until LoadTaskInfo runs again.
            this.ClearTaskInfo();

            this.Current = RoleState.Idle;

            // When flash is true, the current animation is stopped before the idle loop is played.
            if(flash)
            {
                this.build.StopAnimation();
          }
            build.PlayLoopAnimation("idle");
        }

        //角色升级
        public void Upgrade()
        {
            // Does nothing at max level; otherwise the level rises by one and both onUpgrade and
            // TaskEventManager receive the new level.
            if(!this.IsMaxLevel)
            { 
                this.Level += 1;

                if(this.onUpgrade != null)
                {
                    this.onUpgrade(this.Level);
                }

                TaskEventManager.Instance.OnRoleUpgrade(this.ConfigId, Level);
            }
        }

        private bool OnTick()
        {
            // The Current setter fires its side effects only on the first call at or below 0, but
            // the finish animation is played on every such call.
            this.CountDown = (int)(this.EndTime - GameManager.GetInstance().GetCurrentTime());
            if (this.CountDown <= 0)
            {
                this.Current = RoleState.Finish;
                build.PlayLoopAnimation("finish");
            }
            return this.CountDown > 0;
        }

        public void PlayUpgradeAni()
        {
            EffectHelper.Create("roleUpgrade", build.transform, 3);
            build.PlayAnimation("huanhu", "idle");
            RoleUpgradePanelController.Create(this.ConfigId, this.Level);
        }

    }

}
