/*
 * Holds the runtime state of a placed building on top of its saved info and controls how its model
 * looks. The base class shows either a trash look or the normal look by comparing the config's
 * open level with the player's level, or with the visited player's level in visit mode. On
 * CleanTrash it plays a clip on a coroutine host, then restores the model and calls back. The
 * airship subclass loads its challenges, super-reward picks and resume count from the saved JSON.
 * It keeps a star total and a state whose every assignment refreshes the airship effect, and it
 * reacts to knapsack changes and help messages until Clear unsubscribes. Delivering goods sets the
 * Fly state; Fly moves the model out and back along two paths, and the landing sets Finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// 建筑的数据类
    /// </summary>
    public abstract class BuildingData : BuildingInfo
    {
        /// <summary>
        /// Child objects are found by name. model_ani must exist because its GameObject is read
        /// directly, while the trash model and the effect anchor may be missing.
        /// </summary>
        protected BuildingData(Building b, BuildingInfo info) : base(info)
        {
            build = b;
            trashTrans = build.Model.transform.Find("model_ani_trash");
            normalObj = build.Model.transform.Find("model_ani").gameObject;
            trashEffectTrans = build.Model.transform.Find("trash_effect");
            if (build.Model.transform.Find("model_ani_trash") != null)
                trashObj = build.Model.transform.Find("model_ani_trash").gameObject;

            // Trash is shown while the open level is above the owner's level, or above the visited
            // player's level in visit mode. On the player's own base with the level reached, the
            // trash is removed at once, before any callback is stored. In visit mode with the
            // level reached neither call runs, so the model's children stay as they were.
            if (!GlobalConfig.isVisitModel && build.config.OpenLevel > PlayerLevelManager.Instance.currentLevel)
                InitTrash();
            else if (GlobalConfig.isVisitModel && build.config.OpenLevel > FriendManager.Instance.BaseVisitInfo.Level)
                InitTrash();
            else if (!GlobalConfig.isVisitModel && build.config.OpenLevel <= PlayerLevelManager.Instance.currentLevel)
                DestroyTrash();
        }

        public Building build { get; protected set; }
        /// <summary>
        /// Stored by CleanTrash and invoked by DestroyTrash.
        /// </summary>
        EventDelegate.Callback callback;

        #region 收起建筑垃圾表现

        /// <summary>
        /// The MonoBehaviour passed to CleanTrash; it hosts the coroutines, so CleanTrash must run
        /// before any coroutine here starts.
        /// </summary>
        MonoBehaviour anchor;
        GameObject trashObj, normalObj;
        Transform trashTrans;
        Transform trashEffectTrans;
        /// <summary>
        /// Set when CleanTrash first runs and never cleared, so later calls on this instance are
        /// ignored.
        /// </summary>
        bool cleaning;

        /// <summary>
        /// Shows the trash model and hides the normal one; returns false and changes nothing when
        /// the model has no model_ani_trash child.
        /// </summary>
        public bool InitTrash()
        {
            if (trashTrans != null)
            {
                trashObj.SetActive(true);
                normalObj.SetActive(false);
                return true;
            }
            else
            {
                return false;
            }
        }

        public void CleanTrash(MonoBehaviour coroAnchor, EventDelegate.Callback Callback)
        {
            if (!cleaning)
            {
                anchor = coroAnchor;
                callback = Callback;
                PlayIEnumerator(StartAnimation());
                cleaning = true;
            }
        }

        /// <summary>
        /// Plays the trash clip once together with the effect and removes the trash when the clip
        /// ends; without an Animation it removes the trash at once. Without a trash model nothing
        /// happens, and the stored callback is not called.
        /// </summary>
        IEnumerator StartAnimation()
        {
            if (trashObj != null)
            {
                Animation anim = trashObj.GetComponentInChildren<Animation>(true);
                AnimController animCtrl = new AnimController(anchor, anim);
                if (anim != null)
                {
                    PlayEffect();
                    animCtrl.PlayOnceImmediate(anim.clip.name, DestroyTrash);
                }
                else
                {
                    DestroyTrash();
                }
            }
            yield break;
        }

        IEnumerator TrashEffect()
        {
            if (trashEffectTrans != null)
            {
                // The effect name joins the config Id with a fixed suffix, so building 3001 loads
                // 3001_feixu_effect under the trash_effect anchor.
                string effectName = string.Format("{0}_feixu_effect", build.config.Id);
                GameObject effectObj = EffectHelper.Create(effectName, trashEffectTrans);
            }
            yield break;
        }

        /// <summary>
        /// Removes the trash model, shows the normal one and runs the callback stored by
        /// CleanTrash, if there is one.
        /// </summary>
        public void DestroyTrash()
        {
            Object.Destroy(trashObj);
            normalObj.SetActive(true);
            if (callback != null)
                callback.Invoke();
        }

        private void PlayIEnumerator(IEnumerator routine)
        {
            anchor.StartCoroutine(routine);
        }

        private void PlayEffect()
        {
            anchor.StartCoroutine(TrashEffect());
        }
        #endregion


        /// <summary>
        /// 清除数据
        /// </summary>
        public virtual void Clear() { }
    }

    /// <summary>
    /// 正常可操作的建筑数据类
    /// </summary>
    public class ActiveBuildingData : BuildingData
    {
        public ActiveBuildingData(Building b, BuildingInfo info) : base(b, info) { }
    }

    /// <summary>
    /// 飞船建筑数据
    /// </summary>
    public class AirShipBuildingData : BuildingData
    {
        /// <summary>
        /// Hooks for listeners: onAdd on a new challenge, OnDeliver after a delivery, onRestart
        /// with the remaining resume count, onLoad after a box is filled and onGetSuperReward after
        /// a new pick.
        /// </summary>
        public EventNotificationCenter.Callback<int, ChallengeData> onAdd;
        public EventNotificationCenter.Callback<int, ChallengeData> OnDeliver;
        public EventNotificationCenter.Callback<int> onRestart;
        public System.Action onLoad;
        public System.Action onGetSuperReward;

        public int ResetStart { get; private set; }

        int starCount;
        /// <summary>
        /// Changing the star total recomputes SuperRewardMax as one more than the index DropManager
        /// returns for it. The setter skips equal values, so a total that stays 0 from the start
        /// leaves SuperRewardMax at 0.
        /// </summary>
        public int StarCount
        {
            get { return starCount; }
            private set
            {
                if (starCount != value)
                {
                    starCount = value;
                    SuperRewardMax = DropManager.Instance.GetIndex(StarCount, 2) + 1;
                }
            }
        }

        /// <summary>
        /// The highest challenge id loaded, or 0 when none is loaded, including after Restart; any
        /// non-zero value is a key in challengeDic.
        /// </summary>
        public int CurrentChallenge { get; private set; }

        public int ResumeTimes { get; private set; }

        public int SuperRewardMax { get; private set; }

        AirShipState current;
        /// <summary>
        /// Every assignment calls the airship effect's Show, even when the state is unchanged, so
        /// assigning the same state again shows it again.
        /// </summary>
        public AirShipState Current
        {
            get
            {
                return current;
            }
            private set
            {
                if (current != value)
                {
                    current = value;
                }
                (build.effect as AirShipEffect).Show(Current);
            }
        }

        /// <summary>
        /// Super-reward indexes already taken; GetSuperReward also stores the box id in this same
        /// list.
        /// </summary>
        List<int> getRewardList = new List<int>();
        Dictionary<int, ChallengeData> challengeDic = new Dictionary<int, ChallengeData>();

        /// <summary>
        /// Challenges load before StarCount and Current are set, and hitData is built before the
        /// first OnChange so that the hint event is broadcast.
        /// </summary>
        public AirShipBuildingData(Building b, BuildingInfo info) : base(b, info)
        {
            BJDebug.LogCG(this, JsonUtility.ToString(info.InfoJson));
            modelAni = build.Model.transform.Find("model_ani");
            flyoutPath = build.Model.transform.Find("FlyOut");
            flyinPath = build.Model.transform.Find("FlyIn");
            hitEffect = UIHelper.FindChildDeep(b.gameObject, "hit_effect");
            ResumeTimes = info.InfoJson.Get("resumeTimes").GetInt();
            //初始化已领取奖励列表
            JsonValue rewardJsonArray = info.InfoJson.Get("superReward");
            for (int i = 0, max = rewardJsonArray.GetLength(); i < max; i++)
            {
                getRewardList.Add(rewardJsonArray.Get(i).GetInt());
            }
            //初始化挑战数据
            JsonValue challengJson;
            // Each saved challenge is keyed by barrierId; onAdd is still null here because no
            // handler can be attached before the constructor returns.
            for (int i = 0, max = info.InfoJson.Get("challenge").GetLength(); i < max; i++)
            {
                challengJson = info.InfoJson.Get("challenge").Get(i);
                Load(challengJson.Get("barrierId").GetInt(), challengJson);
            }
            int count = 0;
            foreach (ChallengeData ch in challengeDic.Values)
            {
                count += ch.StarLevel;
            }
            StarCount = count;

            // Starts in Finish when the current challenge has a reward waiting, otherwise in Idle.
            Current = HasNormalReward() ? AirShipState.Finish : AirShipState.Idle;
            hitData = new UIHitData(UIHitType.AirShip, ConfigId, build.gameObject, ((SystemDelegate.VoidDelegate)(() => { build.bd.KeepInScreen(build, new Vector3(300, 250, 0)); })));
            KnapsackManager.Instance.changeNumEvent += OnChange;
            OnChange(0);
            MessageManager.Instance.AddListener(12, OnHelp);
        }

        /// <summary>
        /// Adds a challenge once per id and moves CurrentChallenge to the highest id seen; a
        /// repeated id is ignored and the first data is kept.
        /// </summary>
        public void Load(int challengeId, JsonValue json)
        {
            if (!challengeDic.ContainsKey(challengeId))
            {
                CurrentChallenge = Mathf.Max(CurrentChallenge, challengeId);
                challengeDic.Add(challengeId, ChallengeData.Create(json));
                if (onAdd != null)
                    onAdd(challengeId, challengeDic[challengeId]);
            }
        }

        /// <summary>
        /// Plays the loop that matches the state; Collect and Fly play nothing here.
        /// </summary>
        public void OnStart()
        {
            if (Current == AirShipState.Idle)
            {
                build.PlayLoopAnimation("idle");
            }
            else if (Current == AirShipState.Finish)
            {
                build.PlayLoopAnimation("finish");
            }
        }

        UIHitData hitData;
        GameObject hitEffect;
        /// <summary>
        /// A normal reward is pending when the current challenge exists, has no boxes and is not
        /// complete.
        /// </summary>
        public bool HasNormalReward()
        {
            return challengeDic.ContainsKey(CurrentChallenge) && challengeDic[CurrentChallenge].HasReward();
        }

        /// <summary>
        /// Reports whether an index is stored; box ids stored by GetSuperReward share the same list
        /// and match too.
        /// </summary>
        public bool IsGet(int index)
        {
            return getRewardList.Contains(index);
        }

        public void FlyFinish()
        {
            Current = AirShipState.Finish;
            build.PlayLoopAnimation("finish");
        }

        /// <summary>
        /// Marks the current challenge complete at its own star level, so StarCount does not
        /// change. It then shows Collect and returns to Idle when the idle clip calls back.
        /// </summary>
        public void OnCollect()
        {
            if (challengeDic.ContainsKey(CurrentChallenge))
            {
                challengeDic[CurrentChallenge].Complete(challengeDic[CurrentChallenge].StarLevel);
                Current = AirShipState.Collect;
                build.PlayLoopAnimation("idle", null, () =>
                {
                    Current = AirShipState.Idle;
                });
            }

        }

        /// <summary>
        /// Records a new index of 0 or more together with its box id; an index already taken or a
        /// negative one is ignored and fires nothing.
        /// </summary>
        public void GetSuperReward(int index, int boxId)
        {
            if (!getRewardList.Contains(index) && index > -1)
            {
                getRewardList.Add(index);
                getRewardList.Add(boxId);
                if (onGetSuperReward != null)
                {
                    onGetSuperReward.Invoke();
                }
            }
        }

        /// <summary>
        /// Finished when the challenge whose id equals ChallengeManager's MaxTimes is loaded and is
        /// either complete or has no boxes.
        /// </summary>
        public bool IsFinish()
        {
            int challenge = ChallengeManager.Instance.MaxTimes;
            return challengeDic.ContainsKey(challenge) && (challengeDic[challenge].IsComplete || challengeDic[challenge].BoxCount() == 0);
        }

        /// <summary>
        /// True when no challenge is loaded yet, or when the current one is complete and its id is
        /// below MaxTimes. The indexer needs no key check because a non-zero CurrentChallenge is
        /// always a key.
        /// </summary>
        public bool IsNext()
        {
            return CurrentChallenge == 0
                || (CurrentChallenge > 0 && challengeDic[CurrentChallenge].IsComplete
                && CurrentChallenge < ChallengeManager.Instance.MaxTimes);
        }

        public bool IsStart()
        {
            return IsStart(CurrentChallenge);
        }

        public bool IsStart(int challenge)
        {
            return challengeDic.ContainsKey(challenge) && !challengeDic[challenge].IsComplete;
        }

        /// <summary>
        /// True when any box of the current challenge is waiting for help; false when there is no
        /// current challenge.
        /// </summary>
        public bool IsHelp()
        {
            bool value = false;
            if (challengeDic.ContainsKey(CurrentChallenge))
            {
                value = challengeDic[CurrentChallenge].IsHelp();
            }
            return value;
        }

        public ChallengeData GetChallengeDataByID(int id)
        {
            ChallengeData data = null;
            if (challengeDic.ContainsKey(id))
            {
                data = challengeDic[id];
            }
            else
            {
                BJDebug.LogCR(this, "GetChallengeDataByID Error ID:" + id);
            }
            return data;
        }

        /// <summary>
        /// Looks the box up in the current challenge only; a missing challenge is logged by
        /// GetChallengeDataByID and gives null.
        /// </summary>
        public BoxData GetBoxById(int boxId)
        {
            ChallengeData data = GetChallengeDataByID(CurrentChallenge);
            if (data != null)
            {
                BoxData box = data.GetBoxById(boxId);
                return box;
            }
            return null;
        }

        /// <summary>
        /// Marks the box filled, records whether help filled it, then fires onLoad; an unknown
        /// challenge id changes nothing.
        /// </summary>
        public void CompleteBox(int challengeId, int boxId, bool help)
        {
            if (challengeDic.ContainsKey(challengeId))
            {
                challengeDic[challengeId].CompleteBox(boxId, help);
                if (onLoad != null)
                {
                    onLoad();
                }
            }
        }

        /// <summary>
        /// Completes the challenge with the given stars and adds them to StarCount, which
        /// recomputes SuperRewardMax. It then notifies listeners and switches to Fly.
        /// </summary>
        public void DeliverGoods(int challengeId, int star)
        {
            if (challengeDic.ContainsKey(challengeId))
            {
                challengeDic[challengeId].Complete(star);
                StarCount += star;
                if (OnDeliver != null)
                {
                    OnDeliver(challengeId, challengeDic[challengeId]);
                }
                Current = AirShipState.Fly;
            }
        }

        /// <summary>
        /// Spends one resume and clears all progress: taken rewards, stars, challenges and the
        /// current id. It then reports the remaining resume count.
        /// </summary>
        public void Restart()
        {
            ResumeTimes -= 1;
            getRewardList.Clear();
            StarCount = 0;
            challengeDic.Clear();
            CurrentChallenge = 0;
            if (onRestart != null)
                onRestart(ResumeTimes);
        }

        public void AskHelp(int challengeId, int boxId)
        {
            if (challengeDic.ContainsKey(challengeId))
            {
                challengeDic[challengeId].AskHelp(boxId);
            }
        }

        /// <summary>
        /// Time passed since challenge 1 started, measured against GameManager's current time.
        /// </summary>
        public long GetTotalTimeInterval()
        {
            return GetTimeInterval(1);
        }

        public long GetCurrentTimeInterval()
        {
            return GetTimeInterval(CurrentChallenge);
        }

        /// <summary>
        /// Returns the current time minus the challenge's StartTime; an unknown id is logged and
        /// subtracts 0, which gives the current time itself.
        /// </summary>
        private long GetTimeInterval(int index)
        {
            long value = 0;
            if (challengeDic.ContainsKey(index))
            {
                value = challengeDic[index].StartTime;
            }
            else
            {
                BJDebug.LogCR(this, string.Format("GetTimeInterval Error:{0}", index));
            }
            return GameManager.GetInstance().GetCurrentTime() - value;
        }


        /// <summary>
        /// Handles help messages: the barrier id selects the challenge and the box id selects the
        /// box, which is then filled with the help flag set.
        /// </summary>
        private void OnHelp(JsonValue json)
        {
            BJDebug.LogCR(this, JsonUtility.ToString(json));
            int id = json.Get("barrier").GetInt(); //订单Id
            int boxId = json.Get("box").GetInt(); // 箱子id
            CompleteBox(id, boxId, true);
        }

        /// <summary>
        /// Turns the hint on only while the ship is Idle on a started challenge with an unfilled
        /// box whose item the knapsack already covers. For example, an unfilled box asking for 5
        /// items with 5 in the knapsack turns it on.
        /// </summary>
        private void OnChange(int type)
        {
            bool isItemEnough = false;
            if (Current == AirShipState.Idle && IsStart() && challengeDic.ContainsKey(CurrentChallenge))
            {
                foreach (BoxData box in challengeDic[CurrentChallenge].GetAllBox())
                {
                    if (!box.IsLoad && KnapsackManager.Instance.IsItemEnough(box.Item))
                    {
                        isItemEnough = true;
                        break;
                    }
                }
            }
            if (hitEffect != null)
            {
                hitEffect.SetActive(isItemEnough);
            }
            if (hitData == null)
            {
                return;
            }
            EventNotificationCenter.GetInstance().Broadcast<UIHitData, bool>("ui_hit_event", hitData, isItemEnough);
        }

        /// <summary>
        /// Removes the knapsack and message subscriptions added in the constructor; until this runs
        /// they keep calling this instance.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // The help listener added in the constructor is removed here.
            KnapsackManager.Instance.changeNumEvent -= OnChange;
            MessageManager.Instance.RemoveListener(12, OnHelp);
        }

        /// <summary>
        /// The produce clip plays first and then calls OnFlyOut, which starts the two-part flight.
        /// </summary>
        public void Fly()
        {
            build.PlayLoopAnimation("produce", OnFlyOut);
        }

        Transform modelAni, flyoutPath, flyinPath;
        /// <summary>
        /// First part: half of flyTime along the FlyOut path, easing in, turning the model toward
        /// its direction of travel on each update, then starting OnFlyOutStep2.
        /// </summary>
        private void OnFlyOut()
        {
            Holoville.HOTween.HOTween.To(
                modelAni,
                AirShipBuilding.flyTime * 0.5f,
                new Holoville.HOTween.TweenParms()
                    .Prop("localPosition", flyoutPath.GetComponent<Holoville.HOTween.Path.HOPath>().MakePlugVector3Path(), flyoutPath.GetComponent<Holoville.HOTween.Path.HOPath>().IsRelative)
                    .OnUpdate(UpdateModelLookAt)
                    .Ease(Holoville.HOTween.EaseType.EaseInCubic)
                    .OnComplete(OnFlyOutStep2)
            );
        }

        /// <summary>
        /// Second part: the other half of flyTime along the FlyIn path, easing out. It plays the
        /// flyin loop as it starts and calls FlyFinish on arrival, which sets Finish.
        /// </summary>
        private void OnFlyOutStep2()
        {
            Holoville.HOTween.HOTween.To(
                modelAni,
                AirShipBuilding.flyTime * 0.5f,
                new Holoville.HOTween.TweenParms()
                    .Prop("localPosition", flyinPath.GetComponent<Holoville.HOTween.Path.HOPath>().MakePlugVector3Path(), flyinPath.GetComponent<Holoville.HOTween.Path.HOPath>().IsRelative)
                    .Ease(Holoville.HOTween.EaseType.EaseOutQuint)
                    .OnUpdate(UpdateModelLookAt)
                    .OnStart(() => { build.PlayLoopAnimation("flyin"); })
                    .OnComplete(FlyFinish)
            );
        }

        Vector3 lastPosition;
        /// <summary>
        /// position * 2 - lastPosition is the position plus the last step, a point ahead along the
        /// motion: moving from (0,0,0) to (1,0,0) aims at (2,0,0). The local x angle is then set to
        /// zero to remove pitch. lastPosition starts at zero, so the first update aims along the
        /// line from the origin.
        /// </summary>
        private void UpdateModelLookAt()
        {
            if (modelAni == null) return;
            modelAni.gameObject.transform.LookAt(modelAni.gameObject.transform.position * 2 - lastPosition);
            lastPosition = modelAni.gameObject.transform.position;
            modelAni.localEulerAngles = new Vector3(0, modelAni.localEulerAngles.y, modelAni.localEulerAngles.z);
        }

        /// <summary>
        /// One challenge's saved state: start time, completion, stars and its boxes, sorted by ID.
        /// </summary>
        public class ChallengeData
        {
            List<BoxData> boxList = new List<BoxData>();
            public int StarLevel { get; private set; }

            public bool IsComplete { get; private set; }

            public long StartTime { get; private set; }

            public int HeadID { get; private set; }

            public int Pos { get; private set; }

            /// <summary>
            /// Counts the boxes flagged for help, recomputed on every read.
            /// </summary>
            public int HelpTimes
            {
                get
                {
                    int times = 0;
                    foreach (BoxData box in boxList)
                    {
                        if (box.NeedHelp)
                            times++;
                    }
                    return times;
                }
            }

            RewardInfo normalReward;

            public ChallengeData() { }

            public static ChallengeData Create(JsonValue json)
            {
                var value = new ChallengeData();
                value.Load(json);
                return value;
            }

            private void Load(JsonValue json)
            {
                StartTime = json.Get("startTime").GetLong();
                IsComplete = json.Get("isComplete").GetInt() > 0;
                StarLevel = json.Get("starLevel").GetInt();
                HeadID = json.Get("headId").GetInt();
                Pos = json.Get("pos").GetInt();
                JsonValue jsonArray = json.Get("boxSet");
                for (int i = 0, max = jsonArray.GetLength(); i < max; i++)
                {
                    BoxData data = new BoxData();
                    data.Load(jsonArray.Get(i));
                    boxList.Add(data);
                }
                normalReward = RuleInfo<RewardInfo>.Create(json);
                // Boxes are kept in ascending ID order, so GetAllBox and GetBoxById see them in
                // that order.
                boxList.Sort(delegate (BoxData x, BoxData y)
                {
                    return x.ID.CompareTo(y.ID);
                });
            }

            public void CompleteBox(int boxId, bool help)
            {
                var data = GetBoxById(boxId);
                if (data != null)
                {
                    data.NeedHelp = help;
                    data.IsLoad = true;
                }
            }

            public void Complete(int star)
            {
                IsComplete = true;
                StarLevel = star;
            }

            public void AskHelp(int boxId)
            {
                var data = GetBoxById(boxId);
                if (data != null)
                {
                    data.NeedHelp = true;
                }
            }

            /// <summary>
            /// The scan does not stop at a match, so with repeated ids the last such box is
            /// returned; null when none matches.
            /// </summary>
            public BoxData GetBoxById(int id)
            {
                BoxData data = null;
                foreach (BoxData box in boxList)
                {
                    if (box.ID == id)
                    {
                        data = box;
                    }
                }
                return data;
            }

            public IEnumerable<BoxData> GetAllBox()
            {
                foreach (var data in boxList)
                {
                    yield return data;
                }
            }

            /// <summary>
            /// True only when every box is filled; the loop stops at the first unfilled box, and an
            /// empty list gives false.
            /// </summary>
            public bool AllBoxLoad()
            {
                bool isLoad = false;
                foreach (BoxData box in boxList)
                {
                    isLoad = box.IsLoad;
                    if (!isLoad)
                    {
                        break;
                    }
                }
                return isLoad;
            }

            /// <summary>
            /// True as soon as one box needs help; false for an empty list.
            /// </summary>
            public bool IsHelp()
            {
                bool value = false;
                foreach (BoxData box in boxList)
                {
                    value = box.NeedHelp;
                    if (value)
                    {
                        break;
                    }
                }
                return value;
            }

            public bool HasReward()
            {
                return boxList.Count == 0 && !IsComplete;
            }

            public int BoxCount()
            {
                return boxList.Count;
            }
        }

        /// <summary>
        /// One delivery box: the item it asks for, its reward, and filled and help flags whose
        /// setters notify listeners.
        /// </summary>
        public class BoxData
        {
            public EventNotificationCenter.Callback onLoad;
            public EventNotificationCenter.Callback<bool> onHelp;
            public KnapsackItem Item;
            bool isLoad;
            public bool IsLoad
            {
                get
                {
                    return isLoad;
                }
                // onLoad fires only when the box becomes filled; Load writes the field directly,
                // so restoring a filled box fires nothing.
                set
                {
                    isLoad = value;
                    if (isLoad && onLoad != null)
                    {
                        onLoad();
                    }
                }
            }
            bool needHelp;
            public bool NeedHelp
            {
                get
                {
                    return needHelp;
                }
                // onHelp fires on every assignment, true or false, including the one in Load if a
                // handler is already attached.
                set
                {
                    needHelp = value;
                    if (onHelp != null)
                    {
                        onHelp(needHelp);
                    }
                }
            }
            public int ID { get; private set; }
            public RewardInfo Reward;

            public BoxData() { }

            public void Load(JsonValue json)
            {
                ID = json.Get("orderId").GetInt();
                // The requested item's type and count come from the order's type and num fields.
                Item = KnapsackItem.Create(json.Get("type").GetInt(), json.Get("num").GetInt());
                isLoad = json.Get("isLoad").GetInt() > 0;
                NeedHelp = json.Get("isNeedHelp").GetInt() > 0;
                Reward = RuleInfo<RewardInfo>.Create(json);
            }
        }
    }
}
