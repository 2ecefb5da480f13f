/*
 * Drives a building that holds up to nine numbered orders. It loads and requests order data from
 * the server, shows a background and a completion marker for each slot, and sends trade, refresh,
 * diamond-refresh and delete requests; their success callbacks re-initialize the affected
 * ConstrCentreOrderInfo and call CheckStatus. A countdown of one step per tick shows a tip after
 * talkTimeInterval ticks, keeps it for talkTime, and then starts again. A completed trade with a
 * destination plays a two-path flight that restarts the countdown when it lands. Emptied orders go
 * on a wait list that a coroutine polls until their refresh time passes, and then a replacement is
 * requested.
 */
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Path;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Base
{
public class ConstrCentreBuildingData : BuildingData
{
    /// <summary>
    /// Number of order slots. The bg_ and complete_ children are keyed 1 to COUNT, so order IDs
    /// used as keys into bgObjs and completeObjs must fall in that range.
    /// </summary>
    private const int COUNT = 9;

    /// <summary>
    /// Environment value this building adds: the clamped initial value from the building info plus
    /// each positive EnvValue earned by a trade.
    /// </summary>
    private int addEnv;

    /// <summary>
    /// Per-slot marker shown when the order's cost can be paid now, keyed by order ID.
    /// </summary>
    private Dictionary<int, GameObject> completeObjs = new Dictionary<int, GameObject>();
    /// <summary>
    /// Per-slot marker shown when the slot holds a non-empty order, keyed by order ID.
    /// </summary>
    private Dictionary<int, GameObject> bgObjs       = new Dictionary<int, GameObject>();
    private AnimController anim;
    private Transform model;
    private GameObject effect;
    private Task timeTask;
    private Task resetTask;
    /// <summary>
    /// Ticks left before the tip appears; OnTick lowers it by one and ResetDelay refills it from
    /// talkTimeInterval.
    /// </summary>
    private int delay;
    private bool isTip;
    private int talkTime;
    private int talkTimeInterval;
    /// <summary>
    /// True from the start of PlayFly until the landing clip in PlayFlyEnd finishes.
    /// </summary>
    public bool IsFlying;
    /// <summary>
    /// World position of the model on the previous tween update, used to work out which way it
    /// faces.
    /// </summary>
    private Vector3 lastPosition;

    public Dictionary<int, ConstrCentreOrderInfo> InfoDic { get; private set; }

    /// <summary>
    /// Caches of the HOPath components found under Dst_&lt;id&gt;_First and Dst_&lt;id&gt;_Sec,
    /// keyed by destination ID, so each child is searched for only once.
    /// </summary>
    private Dictionary<int, HOPath> firstDataDic = new Dictionary<int, HOPath>();
    private Dictionary<int, HOPath> secDataDic = new Dictionary<int, HOPath>();

    public bool IsTip
    {
        get
        {
            return isTip;
        }
        // Setting the value also pushes it to the building's tip display, so assign through the
        // property rather than the field.
        private set
        {
            isTip = value;
            this.build.ShowTip(isTip);
        }
    }

    public ConstrCentreBuildingData( Building b, BuildingInfo info )
        : base( b, info )
    {
        talkTime = GameConfigValuesManager.Instance.GetIntValue( "ConstrCentreTalkTime" );
        talkTimeInterval = GameConfigValuesManager.Instance.GetIntValue( "ConstrCentreTalkTimeInterval" );
        // Slots start hidden; visit mode or CheckStatus turns on the ones that apply.
        var bg = UIHelper.FindChildDeep( build.gameObject, "bgs" );
        for ( int i = 1; i <= COUNT;i ++ )
        {
            bgObjs.Add( i, UIHelper.FindChildDeep( bg, "bg_" + i ) );
            bgObjs[i].SetActive( false );
        }
        var complete = UIHelper.FindChildDeep( build.gameObject, "completes" );
        for ( int i = 1; i <= COUNT;i ++ )
        {
            completeObjs.Add( i, UIHelper.FindChildDeep( complete, "complete_" + i ) );
            completeObjs[i].SetActive( false );
        }

        anim = new AnimController( b.Behavior, b.GetComponentInChildren<Animation>(), build.OnAnimStart );
        model = UIHelper.FindChildDeep( b.gameObject, "model_ani" ).transform;

        effect = AssetBundleLoad.Instance.CreateGameObject( "16000_feixing" );
        UIHelper.ResetTransform( effect, UIHelper.FindChildDeep( build.gameObject, "Dummy001" ) );
        effect.SetActive( false );
        InfoDic = new Dictionary<int, ConstrCentreOrderInfo> ();

        // A negative addEnv is clamped to 0 before it is added to the environment.
        addEnv = info.InfoJson.Get( "addEnv" ).GetInt();
        addEnv = Mathf.Max( addEnv, 0 );

        EnvManager.Instance.AddEnvironment( addEnv );

        // While visiting another player, slots are shown only up to that player's level order
        // count, and no timers, listeners or requests are set up.
        if ( GlobalConfig.isVisitModel )
        {
            int count = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel( FriendManager.Instance.BaseVisitInfo.Level ).OrderNum;
            for ( int i = 1; i <= COUNT;i ++ )
            {
                bgObjs[i].SetActive( count >= i );
            }
        }
        else
        {
            if ( !info.InfoJson.Get( "taskInfo" ).IsNull() )
            {
                InitTaskInfoList( info.InfoJson );
            }
            // If the saved list is shorter than the current level allows, the rest is requested;
            // for example 3 saved orders with OrderNum 5 send a request.
            if ( info.InfoJson.Get( "taskInfo" ).GetLength() < PlayerLevelManager.Instance.currentConfig.OrderNum )
            {
                RequestTaskInfo();
            }
            EventNotificationCenter.GetInstance().AddListener<int, int>( "player_level_up", OnLevelUp );
            KnapsackManager.Instance.changeNumEvent += OnKnapsackNum;
            CheckStatus();

            // With talkTimeInterval 5 the tip appears on the fifth tick of this task.
            ResetDelay();
            timeTask = build.CreateTimeTask( 0, 1, OnTick );
            timeTask.Start();
        }
    }

    /// <summary>
    /// Each tick lowers delay. At zero it pauses the tick task, shows the tip and starts resetTask,
    /// whose Finished event ends the tip phase after talkTime.
    /// </summary>
    private bool OnTick()
    {
        --delay;
        if ( delay <= 0 )
        {
            this.timeTask.Pause();
            this.IsTip = true;
            // The callback does no work and returns false; the task is used for its Finished
            // event.
            this.resetTask = this.build.CreateTimeTask( 0, this.talkTime, () => false );
            this.resetTask.Finished += this.ResetTimeTask;
            this.resetTask.Start();
        }
        return true;
    }

    /// <summary>
    /// Finished handler for resetTask: when stop is false the tip phase ends and the countdown
    /// starts again; when stop is true nothing changes here.
    /// </summary>
    private void ResetTimeTask( bool stop )
    {
        if ( !stop )
        {
            this.RestartTick();
        }
    }

    /// <summary>
    /// Hides the tip, refills delay and resumes the tick task; a resetTask that is still running is
    /// stopped, so the tip phase ends now rather than after talkTime.
    /// </summary>
    public void RestartTick()
    {
        this.IsTip = false;
        this.ResetDelay();
        this.timeTask.Unpause();
        if ( this.resetTask != null && this.resetTask.running )
        {
            this.resetTask.Stop();
        }

        BJDebug.LogCR( "restart" );
    }

    public void PauseTick()
    {
        this.timeTask.Pause();
        BJDebug.LogCR( "pause" );
    }

    private void ResetDelay()
    {
        this.delay = this.talkTimeInterval;
    }

    /// <summary>
    /// Requests more orders only when the new level allows more than are held, for example OrderNum
    /// 6 with 5 held.
    /// </summary>
    private void OnLevelUp( int pre, int cur )
    {
        if ( PlayerLevelManager.Instance.currentConfig.OrderNum > InfoDic.Count )
        {
            RequestTaskInfo();
        }
    }

    /// <summary>
    /// Any inventory change can make an order payable or unpayable, so the completion markers are
    /// recomputed.
    /// </summary>
    private void OnKnapsackNum( int type )
    {
        CheckStatus();
    }

    /// <summary>
    /// Stops the model's tweens and detaches the level-up and inventory handlers; the inventory
    /// manager is checked for null before unsubscribing.
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        InfoDic.Clear();
        HOTween.Kill( model );
        EventNotificationCenter.GetInstance().RemoveListener<int, int>( "player_level_up", OnLevelUp );
        if ( KnapsackManager.Instance != null )
        {
            KnapsackManager.Instance.changeNumEvent -= OnKnapsackNum;
        }
    }

    /// <summary>
    /// Used both for the saved building info and as the success callback of RequestTaskInfo.
    /// Entries replace held orders with the same ID, and empty ones go on the refresh wait list.
    /// </summary>
    private void InitTaskInfoList( JsonValue json )
    {
        JsonValue taskInfo = json.Get( "taskInfo" );
        for ( int i = 0, length = taskInfo.GetLength(); i < length; i++ )
        {
            var info = new ConstrCentreOrderInfo();
            info.Init( taskInfo.Get( i ) );
            if ( InfoDic.ContainsKey( info.ID ) )
            {
                InfoDic[info.ID] = info;
            }
            else
            {
                InfoDic.Add( info.ID, info );
            }
            if ( info.IsEmpty )
            {
                WaitForRequestOrder( info );
            }
        }
        CheckStatus();
    }

    private void RequestTaskInfo()
    {
        // The response is handled by InitTaskInfoList, which merges the returned taskInfo array
        // into InfoDic.
        var net = new SocketNetCommand( ( short )NetProtocol.ON_CONSTR_CENTRE_REQUEST_TASK, InitTaskInfoList, OnSendError );
        net.AddField( "buildId", build.ID );
        // ConstrOrderManager builds this field from the held orders and the current experience.
        net.AddField( "taskInfoList", ConstrOrderManager.Instance.TaskInfoList( InfoDic.Values.ToList(), KnapsackManager.Instance.GetExp() ) );
        SocketDelayManager.Instance.SendDelay( net );
    }

    /// <summary>
    /// Completes an order on the server. Only after success are the flight, currency change,
    /// environment bonus and new order applied locally, followed by onSuccess and a status refresh.
    /// </summary>
    public void TradingOrder( ConstrCentreOrderInfo info, SystemDelegate.VoidDelegate onSuccess )
    {
        var net = new SocketNetCommand( ( short )NetProtocol.ON_CONSTR_CENTRE_COMPLETE_TASK, json =>
        {
            PlayFly( info.DstId );
            RewardManager.Instance.ProcessCurrency( info.Reward, info.Cost, build.transform, null );
            int env = info.EnvValue;
            if ( env > 0 )
            {
                HudItemController.Instance.CreateEnvTip( build.transform, true, env );
                // Tracked locally as well as added to the environment, so addEnv stays equal to
                // the building's total contribution.
                addEnv += info.EnvValue;
                EnvManager.Instance.AddEnvironment( info.EnvValue );
            }
            info.Init( json.Get( "taskInfo" ) );
            if ( onSuccess != null )
            {
                onSuccess();
            }
            CheckStatus();
            TaskEventManager.Instance.OnCentreFly();
        }, OnSendError );
        net.AddField( "buildId", build.ID );
        net.AddField( "id", info.ID );
        // The new order is built for the experience after this order's reward; for example 100
        // current experience plus a reward of 20 sends 120.
        int exp = KnapsackManager.Instance.GetExp() + info.Reward.GetItem( BaseKnapsackType.Exp ).GetNum();
        net.AddField( "newTaskInfo", ConstrOrderManager.Instance.NewTaskInfo( info.ID, exp, 0 ) );
        SocketDelayManager.Instance.SendDelay( net );
    }

    /// <summary>
    /// A destination of 0 returns with no flight. Otherwise the model plays a take-off clip, flies
    /// the First path and then the Sec path, turns along its motion on each update, and PlayFlyEnd
    /// lands it.
    /// </summary>
    private void PlayFly( int dstId )
    {
        if ( dstId == 0 )
        return;
        IsFlying = true;
        model.localPosition = Vector3.zero;
        build.StopAnimation();
        effect.SetActive( true );
        var speed = 23f;
        anim.PlayOnceImmediate( "pre_feixing", () =>
        {
            anim.PlayLoopImmediate( "feixing" );
            var first = GetHoPath( dstId, true );
            var sec = GetHoPath( dstId, false );

            // The model jumps to the First path object's local position before tweening along it.
            model.localPosition = first.transform.localPosition;
            lastPosition = model.position;
            // OnUpdate keeps the model facing its direction of travel; OnComplete fires after both
            // appended tweens finish.
            var sequence = new Sequence( new SequenceParms().OnUpdate( UpdateModelLookAt ).OnComplete( PlayFlyEnd ) );

            // SpeedBased makes HOTween read 23 as a speed instead of a duration, so longer paths
            // take longer at the same pace.
            sequence.Append( HOTween.To( model, speed, new TweenParms().SpeedBased().Prop( "localPosition", first.MakePlugVector3Path(), first.IsRelative ).Ease( EaseType.Linear ).OnComplete(Drop) ) );
            sequence.Append( HOTween.To( model, speed, new TweenParms().SpeedBased().Prop( "localPosition", sec.MakePlugVector3Path(), sec.IsRelative ).Ease( EaseType.Linear ) ) );
            sequence.Play();
        }, 0.2f );
    }

    /// <summary>
    /// Returns the cached path for the destination and searches the building hierarchy on first
    /// use; for example dstId 3 with isFirst looks for Dst_3_First.
    /// </summary>
    private HOPath GetHoPath( int dstId, bool isFirst )
    {
        if ( isFirst )
        {
            if ( !firstDataDic.ContainsKey( dstId ) )
            {
                firstDataDic.Add( dstId, UIHelper.FindChildDeep( build.gameObject, "Dst_" + dstId + "_First" ).GetComponent<HOPath>() );
            }
            return firstDataDic[dstId];
        }
        else
        {
            if ( !secDataDic.ContainsKey( dstId ) )
            {
                secDataDic.Add( dstId, UIHelper.FindChildDeep( build.gameObject, "Dst_" + dstId + "_Sec" ).GetComponent<HOPath>() );
            }
            return secDataDic[dstId];
        }
    }

    /// <summary>
    /// A destroyed model compares equal to null in Unity, so the landing is skipped. Otherwise
    /// position and rotation are reset, the landing clip plays, then idle resumes, the effect is
    /// hidden and the tip countdown restarts.
    /// </summary>
    private void PlayFlyEnd()
    {
        if ( model == null )
        {
            return;
        }
        model.localPosition = Vector3.zero;
        model.localEulerAngles = new Vector3( 0, -90, 0 );
        anim.PlayOnceImmediate( "feixing_next", () =>
        {
            IsFlying = false;
            build.PlayLoopAnimation( "idle" );
            effect.SetActive( false );
            RestartTick();
        } );
    }

    private void UpdateModelLookAt()
    {
        if ( model == null )
        {
            return;
        }
        // position * 2 - lastPosition is one step further along the latest movement; moving from
        // (0,0,0) to (1,0,0) makes the model look at (2,0,0).
        model.LookAt( model.position * 2 - lastPosition );
        lastPosition = model.position;
    }

    private void Drop()
    {
    }

    /// <summary>
    /// Requests a replacement once an empty order's wait has passed; the wait coroutine calls it
    /// after removing the order from refreshOrderList.
    /// </summary>
    private void RefreshTask( ConstrCentreOrderInfo info )
    {
        var net = new SocketNetCommand( ( short )NetProtocol.ON_CONSTR_CENTRE_REFRESH_TASK, json =>
        {
            info.Init( json.Get( "taskInfo" ) );
            // The order left the wait list when the request was sent; removing it again is harmless.
            this.refreshOrderList.Remove( info );
            CheckStatus();
        }, OnSendError );
        net.AddField( "buildId", build.ID );
        net.AddField( "id", info.ID );
        net.AddField( "newTaskInfo",
                      ConstrOrderManager.Instance.NewTaskInfo( info.ID, KnapsackManager.Instance.GetExp(), info.Times ) );
        net.AddField( "operateTime", GameManager.GetInstance().GetCurrentTime() );
        SocketDelayManager.Instance.SendDelay( net );
    }

    /// <summary>
    /// Refresh paid with diamonds; the cost is deducted locally only after the server accepts.
    /// </summary>
    public void DiamondRefreshTask( ConstrCentreOrderInfo info, CostInfo cost, SystemDelegate.VoidDelegate onSuccess )
    {
        var net = new SocketNetCommand( ( short )NetProtocol.ON_CONSTR_CENTRE_DIAMOND_REFRESH_TASK, json =>
        {
            RewardManager.Instance.ProcessCurrency( null, cost );
            info.Init( json.Get( "taskInfo" ) );
            if ( onSuccess != null )
            {
                onSuccess();
            }
            CheckStatus();
        }, OnSendError );
        net.AddField( "buildId", build.ID );
        net.AddField( "id", info.ID );
        net.AddField( "newTaskInfo", ConstrOrderManager.Instance.NewTaskInfo( info.ID, KnapsackManager.Instance.GetExp(), info.Times ) );
        net.AddField( "operateTime", GameManager.GetInstance().GetCurrentTime() );
        SocketDelayManager.Instance.SendDelay( net );
    }

    /// <summary>
    /// The whole response, not a taskInfo field, re-initializes the order. Both slot markers are
    /// hidden and the order waits on the refresh list. Times is sent increased by one.
    /// </summary>
    public void DeleteTask( ConstrCentreOrderInfo info, SystemDelegate.VoidDelegate onSuccess )
    {
        var net = new SocketNetCommand( ( short )NetProtocol.ON_CONSTR_CENTRE_DELETE_TASK, json =>
        {
            info.Init( json );
            if ( onSuccess != null )
            {
                onSuccess();
            }
            completeObjs[info.ID].SetActive( false );
            bgObjs[info.ID].SetActive( false );
            WaitForRequestOrder( info );
        }, OnSendError );
        net.AddField( "buildId", build.ID );
        net.AddField( "id", info.ID );
        net.AddField( "times", info.Times + 1 );
        net.AddField( "operateTime", GameManager.GetInstance().GetCurrentTime() );
        SocketDelayManager.Instance.SendDelay( net );
    }

    /// <summary>
    /// Shows a localized tip for three specific status codes and nothing for any other code; the
    /// markers are refreshed in every case.
    /// </summary>
    private void OnSendError( JsonValue json )
    {
        var sc = json.Get( "sc" ).GetInt();
        if ( sc == 2551 )
        {
            WeakTipController.Create( LanguageManager.GetInstance().GetText( "err_can_not_find_task_id" ) );
        }
        else if ( sc == 2552 )
        {
            WeakTipController.Create( LanguageManager.GetInstance().GetText( "err_task_refresh_time_not_reach" ) );
        }
        else if ( sc == 2553 )
        {
            WeakTipController.Create( LanguageManager.GetInstance().GetText( "err_has_not_role_build" ) );
        }
        CheckStatus();
    }

    /// <summary>
    /// Returns true when at least one non-empty order's cost can be paid now. With OrderNum 0 both
    /// marker containers, the parents of slot 1's objects, are hidden and false is returned. The
    /// loop keeps going after the first payable order so every slot's markers are updated.
    /// </summary>
    public bool CheckStatus()
    {
        int count = PlayerLevelManager.Instance.currentConfig.OrderNum;
        if ( count == 0 )
        {
            bgObjs[1].transform.parent.gameObject.SetActive( false );
            completeObjs[1].transform.parent.gameObject.SetActive( false );
            return false;
        }
        
        bgObjs[1].transform.parent.gameObject.SetActive( true );
        completeObjs[1].transform.parent.gameObject.SetActive( true );
        bool isWait = false;
        foreach ( ConstrCentreOrderInfo info in InfoDic.Values )
        {
            bgObjs[info.ID].SetActive( !info.IsEmpty );
            bool isComplete = !info.IsEmpty && RewardManager.Instance.CostCheck( info.Cost );
            completeObjs[info.ID].SetActive( isComplete );
            if ( !isWait )
            {
                isWait = isComplete;
            }
        }
        return isWait;
    }

    /// <summary>
    /// Queues the order and restarts the single polling coroutine, so only one loop runs however
    /// many orders wait.
    /// </summary>
    private void WaitForRequestOrder( ConstrCentreOrderInfo info )
    {
        this.refreshOrderList.Add( info );
        if (_WaitFor != null)
        {
            this.build.StopCoroutine( _WaitFor );
        }
        _WaitFor = this.build.StartCoroutine( _WaitForRequestOrder() );
    }

    private List<ConstrCentreOrderInfo> refreshOrderList = new List<ConstrCentreOrderInfo>();
    private Coroutine _WaitFor;

    /// <summary>
    /// Every 0.1 seconds it walks the list from the end, so RemoveAt does not shift entries not yet
    /// visited. Orders that are no longer empty are dropped; for empty ones RemainingTime is
    /// RefreshTime minus now, floored at 0. The first order at 0 is removed and refreshed and the
    /// pass stops, so one pass sends at most one request. For example RefreshTime 1000 gives 5 at
    /// time 995 and a refresh at 1000 or later. The coroutine ends when the list is empty.
    /// </summary>
    private System.Collections.IEnumerator _WaitForRequestOrder()
    {
        int index = 0;
        while ( this.refreshOrderList.Count > 0 )
        {
            yield return new WaitForSeconds( 0.1f );
            index = this.refreshOrderList.Count - 1;
            for ( ; index >= 0; index-- )
            {
                if ( !this.refreshOrderList[index].IsEmpty )
                {
                    this.refreshOrderList.RemoveAt( index );
                }
                else
                {
                    this.refreshOrderList[index].RemainingTime = (long)Mathf.Max( 0f, this.refreshOrderList[index].RefreshTime - GameManager.GetInstance().GetCurrentTime() );
                    if ( this.refreshOrderList[index].RemainingTime <= 0 )
                    {
                        var order = this.refreshOrderList[index];
                        this.refreshOrderList.RemoveAt( index );
                        this.RefreshTask( order );
                        break;
                    }
                }
            }
        }
    }
}
}
