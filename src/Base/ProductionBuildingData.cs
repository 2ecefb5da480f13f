/*
 * Tracks a building's timed production: cells still producing sit in ProduceQueue, each with an
 * absolute end time chained after the one before it, and finished cells move to CollectQueue until
 * the player collects them. Load rebuilds ProduceQueue from saved JSON, AddProduce appends a cell
 * and charges its cost, and a repeating task started by OnStart runs OnTick, which moves the head
 * cell over once its time has passed. CollectRes grants a collected reward after a warehouse space
 * check, and FinishRes grants the head cell's reward immediately. Most queue changes end in
 * RefreshState, which derives CurrentState from the two queue sizes and QueueCount.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public abstract class ProductionBuildingData : BuildingData
    {
        public EventNotificationCenter.Callback<ProductionState, ProductionState> onChange;
        public EventNotificationCenter.Callback<Building, int> onUnlockQueue;
        public EventNotificationCenter.Callback<Building, int, int> onProduceAdd;
        public EventNotificationCenter.Callback<Building, int, int> onProduceFinish;
        public EventNotificationCenter.Callback<Building, int> onProduceFast;
        public EventNotificationCenter.Callback<ProductionBuildingData> onTick;
        
        /// <summary>
        /// One queued product: its resource id, an absolute end time on the same clock as
        /// GameManager.GetCurrentTime, and the scene object shown for it. Because this is a class,
        /// a cell read from ProduceQueue.ToArray() is the same object as the queued one, so editing
        /// it changes the queue.
        /// </summary>
        public class ProduceCell
        {
            public int resID;
            public long endTime;
            public GameObject showObj;
            public RewardInfo info;

            public static ProduceCell Create(int resId, long time)
            {
                return new ProduceCell(){ resID = resId, endTime = time };
            }

            /// <summary>
            /// Used by AddProduce, which sets endTime right after creating the cell.
            /// </summary>
            public static ProduceCell Create(int resId)
            {
                return new ProduceCell(){ resID = resId };
            }
        }

        private UIHitData hitData;
        private ProductionState currentState;        //当前状态
        
        public long StartTime;        //开始时间
        /// <summary>
        /// Holds the head cell's remaining time; OnTick sets it to 0 when the queue empties, but
        /// CalculateTime keeps the previous value in that case.
        /// </summary>
        public int CountDown;	     //还剩多少秒
        
        /// <summary>
        /// Set by OnStart and cleared by StopTick or by OnTick once ProduceQueue is empty, so
        /// OnStart never starts a second task while one is counting.
        /// </summary>
        private bool running;      //是否正在计时
        private int queueCount;	   //最大队列数量
        protected ProductionAction action;	//正在生产的任务
        
        private Task task;
        /// <summary>
        /// Seed of the last extra-reward roll made in CollectRes.
        /// </summary>
        public ulong seed;
        /// <summary>
        /// The cell most recently removed by CollectRes, stored through RecordCell.
        /// </summary>
        public ProduceCell backCell;	//预备收获物品

        protected ProductionBuildingData(Building b, BuildingInfo info):base(b, info)
        {
            this.currentState = ProductionState.Idle;

            ProduceQueue = new Queue<ProduceCell>();
            CollectQueue = new Queue<ProduceCell>();

            // Load runs after both queues exist because it fills ProduceQueue, and it sets
            // QueueCount, which may call onUnlockQueue.
            Load();


            // Only config id 1008 gets a hit marker, whose tap calls KeepInScreen on this
            // building; every other building keeps hitData null, so its state changes broadcast
            // nothing.
            if (this.ConfigId == 1008)
            {
                this.hitData = new UIHitData(UIHitType.Shipyard, 1008, b.gameObject,
                    () =>
                    {
                        build.bd.KeepInScreen(build, new Vector3(300, 250, 0));
                    });
            }
        }

        public ProductionState CurrentState
        {
            get { return this.currentState; }
            // Invokes onChange with the old and new state on every assignment, even when the value
            // is unchanged, but stores the value and broadcasts ui_hit_event only on a real
            // change; the broadcast flag is true exactly when the new state is Finish.
            protected set
            {
                if(this.onChange != null)
                {
                    this.onChange.Invoke(this.currentState, value);
                }
                if (this.currentState != value)
                {
                    this.currentState = value;
                    if (this.hitData != null)
                    {
                        EventNotificationCenter.GetInstance().Broadcast<UIHitData, bool>("ui_hit_event", this.hitData, this.currentState == ProductionState.Finish);
                    }
                }
            }
        }


        public long EndTime
        {
            // Refers to the last cell, i.e. the time the whole queue is done, or 0 when nothing is
            // queued; the setter changes only that last cell and does nothing on an empty queue.
            get { return this.ProduceQueue.Count>0 ? this.ProduceQueue.ToArray()[this.ProduceQueue.Count - 1].endTime:0; }
            set 
            {
                if (this.ProduceQueue.Count > 0)
                {
                    this.ProduceQueue.ToArray()[this.ProduceQueue.Count - 1].endTime = value;
                }
            }
        }

        public int QueueCount
        {
            get { return this.queueCount; }
            set
            { 
                // onUnlockQueue receives value - 1, the zero-based index of the highest slot, e.g.
                // raising QueueCount from 2 to 3 reports slot 2; it fires before the field changes
                // and not at all for an unchanged value.
                if (this.queueCount != value)
                {
                    if (this.onUnlockQueue != null)
                    { 
                        this.onUnlockQueue.Invoke(this.build, value - 1);
                    }
                    this.queueCount = value;
                }
            }
        }

        public Queue<ProduceCell> ProduceQueue
        {
            get; 
            protected set;
        }

        public Queue<ProduceCell> CollectQueue
        {
            get; 
            protected set;
        }

        protected void Load()
        {
            // A missing, zero or negative queueCount becomes 1, so a freshly loaded building has
            // at least one slot.
            this.QueueCount = Mathf.Max(1, this.InfoJson.Get("queueCount").GetInt());
            JsonValue queueValue = this.InfoJson.Get("queue");
            if (queueValue != null && !queueValue.IsNull())
            {
                // Saved cells keep their stored end times even if those have already passed;
                // CalculateTime later moves such cells to CollectQueue.
                for (int i = 0, max = queueValue.GetLength(); i < max; i++)
                {
                    int resID = queueValue.Get(i).Get("resource").GetInt();
                    long endTime = queueValue.Get(i).Get("time").GetLong();
                    this.ProduceQueue.Enqueue(ProduceCell.Create(resID, endTime));
                }
            }
        }

        public void UpdateEndTime(JsonValue nextJson)
        {
            // nextJson must hold exactly one end time per queued cell, applied in queue order from
            // the head; on a length mismatch nothing changes.
            if (this.ProduceQueue.Count == nextJson.GetLength())
            {
                int i = 0;
                foreach (ProduceCell cell in this.ProduceQueue)
                {
                    cell.endTime = nextJson.Get(i).GetLong();
                    i++;
                }
            }
        }

        public void CalculateTime()
        {
            int cd = 0;
            // Moves every cell whose end time has passed, in order, and stops at the first one
            // still running; e.g. with end times 90, 100 and 130 at time 110, the first two move
            // and CountDown becomes 20.
            while (ProduceQueue.Count > 0)
            {
                cd = (int)(ProduceQueue.Peek().endTime - GameManager.GetInstance().GetCurrentTime());
                if (cd <= 0)
                {
                    this.CollectQueue.Enqueue(this.ProduceQueue.Dequeue());
                }
                else
                {
                    this.CountDown = cd;
                    break;
                }
            }
            this.RefreshState();
        }

        public void OnStart()
        {
            // Starts the OnTick task only when there is something to count down and no task is
            // running yet.
            if (this.ProduceQueue.Count > 0 && !this.running)
            {
                this.running = true;
                this.task = this.build.CreateTimeTask(0, 1, this.OnTick);
                this.task.Start();
            }
        }

        /// <summary>
        /// Each call moves at most one finished cell, then recomputes CountDown from the new head
        /// or sets it to 0. Its result is also stored in running, so OnStart can start a fresh task
        /// after the queue has run dry.
        /// </summary>
        protected bool OnTick()
        {
            if(this.ProduceQueue.Count > 0)
            {
                this.CountDown = (int)(ProduceQueue.Peek().endTime - GameManager.GetInstance().GetCurrentTime());
                if (this.onTick != null)
                {
                    this.onTick.Invoke(this);
                }
                if (this.CountDown <= 0 && this.ProduceQueue.Count > 0)
                {
                    var cell = this.ProduceQueue.Dequeue();
                    this.CollectQueue.Enqueue(cell);
                    if(this.onProduceFinish != null)
                    {
                        // The index passed is the moved cell's position at the tail of
                        // CollectQueue.
                        this.onProduceFinish.Invoke(build, this.CollectQueue.Count - 1, cell.resID);
                    }
                    this.RefreshState();
                    if (this.ProduceQueue.Count > 0)
                    {
                        this.CountDown = (int)(ProduceQueue.Peek().endTime - GameManager.GetInstance().GetCurrentTime());
                    }
                    else
                    {
                        this.CountDown = 0;
                    }
                }

                // Runs on every call while ProduceQueue is non-empty, after any finished cell has
                // moved.
                this.OnTickCallback();
            }
            this.running = this.ProduceQueue.Count > 0;
            return this.running;
        }

        public void StopTick()
        {
            if(this.task != null)
            {
                this.task.Stop();
                this.running = false;
            }
        }

        //是否处于空闲或者忙碌状态
        public bool IsIdleOrBusy()
        {
            // True while at least one production slot is free, e.g. 1 queued with QueueCount 2;
            // once false, RefreshState reports Full unless something waits to be collected.
            return this.ProduceQueue.Count < this.QueueCount;
        }

        //队列中添加
        public void AddProduce(int resId)
        {
            // AddProduce itself checks neither the building's resource list nor free slots;
            // CheckProduce does both.
            ResourcesConfig resConfig = ResourcesManager.Instance.GetResourcesConfigById(resId);
            var cell = ProduceCell.Create(resId);
            // The first cell starts now and sets CountDown to its full time; later cells start
            // when the last queued cell ends, e.g. now 1000 with produce times 60 then 30 gives
            // end times 1060 and 1090.
            if(this.ProduceQueue.Count == 0)
            {
                cell.endTime = GameManager.GetInstance().GetCurrentTime() + resConfig.ProduceTime;
                this.CountDown = resConfig.ProduceTime;
            }
            else
            {
                cell.endTime = this.ProduceQueue.ToArray()[this.ProduceQueue.Count - 1].endTime + resConfig.ProduceTime;
            }
            this.ProduceQueue.Enqueue(cell);
            if (this.onProduceAdd != null)
            {
                this.onProduceAdd.Invoke(build, this.ProduceQueue.Count - 1, resId);
            }
            this.RefreshState();
				// The cost is charged after the cell is queued; the anchor passed is null for
				// buildings whose config Type is 1 and TopAnchor otherwise.
				RewardManager.Instance.ProcessCurrency(null, resConfig.Cost,
					this.build.config.Type == 1 ? null : this.build.TopAnchor);
        }

        public bool CheckProduce(int resId)
        { 
            // Fails with a log line when the building config does not list resId, and fails
            // without a log when every slot is taken.
            if (!this.build.config.AllRes.Contains(resId))
            {
                BJDebug.LogCR(string.Format("建筑:{0}不生产该资源:{1}",this.build.config.Type,resId));
                return false;
            }
            if (!this.IsIdleOrBusy())
            {
                return false;
            }
            return true;
        }

        //领取
        public bool CollectRes()
        { 
            // Ends false when nothing is waiting or when the reward does not fit in the warehouse.
            bool isSuccess = this.CollectQueue.Count > 0;
            if(isSuccess)
            {
                ResourcesConfig resConfig = ResourcesManager.Instance.GetResourcesConfigById(this.CollectQueue.Peek().resID);
                // The item is added to CacheReward first so CheckSpace can test it; if there is no
                // room, the else branch removes it again, leaving the cache as it was.
                WarehouseManager.Instance.CacheReward.AddItem(KnapsackItem.Create(resConfig.Id, resConfig.ProduceNum));
                isSuccess = WarehouseManager.Instance.CheckSpace(WarehouseManager.Instance.CacheReward, true);
                if(isSuccess)
                {
                    // Only the head cell is collected per call.
                    ProduceCell cell = this.CollectQueue.Dequeue();
                    RecordCell(cell);
                    // The cell's display object is destroyed, and the reward granted is
                    // resConfig.Reward scaled by 1.
                    GameObject.DestroyImmediate(cell.showObj);
                    this.build.ShowTip(true);
                    RewardInfo getReward = RuleInfo<RewardInfo>.Scale(resConfig.Reward, 1);

                    // Only resource 1025 rolls for a bonus: one item 1026 is added when the seeded
                    // roll is at most FestivalReapExtraRate.
                    if (resConfig.Id == 1025)
                    {
                        //随机数：1~99999
                        System.Random rd = new System.Random();
                        int rInt = rd.Next(1, 99999);

                        //设置种子
                        seed = ulong.Parse(PlayerInfo.GetInstance().GetGpId() + rInt);
                        BJRandom ran = new BJRandom(seed);
                        double result = ran.NextDouble();
                        double rate = GameConfigValuesManager.Instance.GetValue("FestivalReapExtraRate").GetDouble();
                        BJDebug.LogCG("seed : " + seed + "， rate : " + result + ",FestivalReapExtraRate: " + rate);
                        if (result <= rate)
                        {
                            getReward.AddItem(KnapsackItem.Create(1026, 1));
                        }
                    }

                    TweenPanelController.Instance.Init(getReward, this.build.transform);
                    AudioManager.Instance.PlaySound("production_build_reap", this.build.gameObject, false);
                    this.RefreshState();
                }
                else
                {
                    WarehouseManager.Instance.CacheReward.DecItem(KnapsackItem.Create(resConfig.Id, resConfig.ProduceNum));
                }
            }
            return isSuccess;
        }

        //加速
        public void FinishRes()
        {
            // Speeds up the head cell: it is dequeued and its reward granted straight away instead
            // of passing through CollectQueue, then onProduceFast gets the resource id.
            // ProduceQueue must not be empty, since Queue.Dequeue throws on an empty queue.
            ResourcesConfig resConfig = ResourcesManager.Instance.GetResourcesConfigById(this.ProduceQueue.Dequeue().resID);
            RewardManager.Instance.ProcessCurrency(resConfig.Reward, null, this.build.transform);
            if(this.onProduceFast != null)
            {
                this.onProduceFast.Invoke(this.build, resConfig.Id);
            }
        }

        /// <summary>
        /// Empty by default; derived classes can override it to act on each tick.
        /// </summary>
        protected virtual void OnTickCallback()
        { 
        }

        protected void RecordCell(ProduceCell cell)
        {
            this.backCell = cell;
        }

        public abstract void AddAction();

        /// <summary>
        /// The base version only recomputes CurrentState from the queues.
        /// </summary>
        public virtual void FallBackCollect()
        {
            this.RefreshState();
        }

        private void RefreshState()
        {
            // Order matters: anything waiting in CollectQueue reports Finish even when production
            // slots are full; otherwise a full queue gives Full, a partly filled one Busy and an
            // empty one Idle, e.g. QueueCount 3 with 3 queued and nothing to collect is Full.
            if (this.CollectQueue.Count > 0)
            {
                this.CurrentState = ProductionState.Finish;
            }
            else if (this.ProduceQueue.Count >= this.QueueCount)
            {
                this.CurrentState = ProductionState.Full;
            }
            else if (this.ProduceQueue.Count < this.QueueCount && this.ProduceQueue.Count >0)
            {
                this.CurrentState = ProductionState.Busy;
            }
            else if (this.ProduceQueue.Count == 0)
            {
                this.CurrentState = ProductionState.Idle;
            }
        }
    }
}
