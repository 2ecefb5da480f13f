/*
 * Tracks a login-reward activity: reward configs load from a JSON table on "Manager_Init",
 * per-activity player progress loads from the server on "fetch_player_info", and each activity's
 * day count advances on "across_day". Claims go through GetRewardCommand, whose success callback
 * records the claim, may move the activity to its next reward group and recomputes Tips. Tips is
 * true while any unclaimed config in an activity's current group has a Day the player has already
 * reached, and changes are broadcast as "active_tip_notify". The constructor publishes the static
 * Instance and registers the listeners; Clear undoes both.
 */
using System;
using System.Collections.Generic;
using BJFramework;

namespace Base
{
    public class LoginManager : LMonoBehaviour, IActiveTips
    {
        public LoginManager( LSharpBehavior behavior ) : base( behavior )
        {
            LoginManager.Instance = this;

            EventNotificationCenter.GetInstance().AddListener( "Manager_Init", new EventNotificationCenter.Callback(InitConfig) );
            EventNotificationCenter.GetInstance().AddListener( "fetch_player_info", new EventNotificationCenter.Callback<JsonValue>(LoadNetInfo));
            EventNotificationCenter.GetInstance().AddListener( "Manager_Clear", new EventNotificationCenter.Callback(Clear));
            EventNotificationCenter.GetInstance().AddListener( "across_day", new EventNotificationCenter.Callback(OnAcrossDay));
        }
        #region 成员变量
        //登陆配置
        private Dictionary<int, LoginConfig> loginDic = new Dictionary<int, LoginConfig>();
        //登陆数据
        private Dictionary<int, LoginData> loginDataDic = new Dictionary<int, LoginData>();
        #endregion

        #region 数据加载
        private const string CONFIG_LOGIN_PATH = "GameConfigLoginReward";
        //初始化配置表
        private void InitConfig()
        {
            // Registers this manager as a tip source with ActivePlanManager before the table is
            // read.
            ActivePlanManager.Instance.AddTips( this );

            JsonValue json = BJUtility.LoadJsonConfig( CONFIG_LOGIN_PATH ).Get( "root" );
            LoginConfig config = null;
            for( int i = 0, length = json.GetLength(); i < length; ++i )
            {
                config = new LoginConfig();
                config.Load( json.Get( i ) );
                // Indexer assignment, so a later row with a repeated ID replaces the earlier one.
                loginDic[ config.ID ] = config;
            }
        }

        /// <summary>
        /// Returns true on the first claimable config. Example: activity day 3, current group
        /// holding unclaimed configs with Day 2 and Day 5, so the Day 2 entry makes this true.
        /// </summary>
        private bool IsTip()
        {
            foreach( var data in loginDataDic.Values )
            {
                // GetLoginConfig is safe to enumerate here because data.ActiveID comes from
                // loginDataDic itself.
                foreach (LoginConfig config in GetLoginConfig(data.ActiveID))
                {
                    if (ContainsGet(data.ActiveID, config.ID))
                        continue;
                    if (data.Day >= config.Day)
                        return true;
                }
            }
            return false;
        }

        //刷新状态
        public void Refresh()
        {
            bool isTip = IsTip();
            // Broadcasts only when the flag flips, so repeated Refresh calls with no change stay
            // silent.
            if( Tips != isTip )
            {
                Tips = isTip;
                EventNotificationCenter.GetInstance().Broadcast<int, bool>( "active_tip_notify", 1, Tips );
            }
        }
        #endregion

        #region 外部操作
        public IEnumerable<LoginConfig> GetLoginConfig( int activeID )
        {
            foreach (var item in loginDic.Values)
            {
                // The iterator is lazy; the loginDataDic lookup runs only after the ActiveID test
                // passes, and throws KeyNotFoundException if a config matches an activeID with no
                // player data.
                if (item.ActiveID == activeID && item.GroupId == loginDataDic[activeID].GetGroupId())
                {
                    yield return item;
                }
            }
        }
        #endregion

        #region 数据处理
        private void LoadNetInfo( JsonValue json )
        {
            // The server's next reset time is handed to GameManager.
            long time = json.Get( "nextResetTime" ).GetLong();
            GameManager.GetInstance().SetResetTime( time );
            JsonValue subjson = json.Get( "activeInfo" ).Get( "loginInfo" );
            LoginData loginData = null;
            for( int i = 0, length = subjson.GetLength(); i < length; ++i )
            {
                loginData = new LoginData();
                loginData.Load( subjson.Get( i ) );
                // Entries are never cleared here, so an ID already present (from this payload or
                // an earlier load) keeps its old data and the new one is only logged.
                if( !loginDataDic.ContainsKey( loginData.ActiveID ) )
                {
                    loginDataDic.Add( loginData.ActiveID, loginData );
                }
                else
                {
                    BJDebug.LogCR( "loginData.ActiveID error:" + loginData.ActiveID );
                }
            }
            // Sets Tips directly without broadcasting, unlike Refresh.
            Tips = IsTip();
        }

        //跨天
        private void OnAcrossDay()
        {
            // Each activity gets AddDay, then onNextTime with its ID, then a Refresh, so listeners
            // see the new day before the tip is recomputed.
            foreach( var item in loginDataDic )
            {
                item.Value.AddDay();
                if( onNextTime != null )
                {
                    onNextTime( item.Key );
                }
                Refresh();
            }
        }

        public bool Contains( int activeID )
        {
            return loginDataDic.ContainsKey( activeID );
        }

        private void AddLoginInfo( int activeID, int configID )
        {
            if( !Contains( activeID ) )
            {
                // Creates progress for an activity the server never reported, so the claim can
                // still be recorded.
                loginDataDic.Add( activeID, new LoginData( activeID, 1 ) );
            }
            loginDataDic[activeID].Add( configID );
            if( changeGetEvent != null )
            {
                changeGetEvent( activeID, configID );
            }
        }

        public bool ContainsGet( int activeID, int configID )
        {
            // Unknown activities count as not claimed.
            bool finished = false;
            if( Contains( activeID ) )
            {
                finished = loginDataDic[activeID].Contains( configID );
            }
            return finished;
        }

        public int GetDayByActive( int activeID )
        {
            // Unknown activities report day 1.
            int day = 1;
            if( Contains( activeID ) )
            {
                day = loginDataDic[activeID].Day;
            }
            return day;
        }

        /// <summary>
        /// Scans configs of every activity that share groupId; only when all of them are claimed
        /// does activeId move to the next group and onRefrash fire. The day argument is not read.
        /// </summary>
        public bool CheckUpdate( int groupId, int day, int activeId )
        {
            bool result = true;
            foreach( var item in loginDic.Values )
            {
                if (groupId == item.GroupId && !ContainsGet(item.ActiveID, item.ID) && result )
                {
                    result = false;
                }
            }
            if (result)
            {
                // activeId must already be in loginDataDic, which AddLoginInfo guarantees in the
                // claim callback.
                loginDataDic[activeId].SetGroupId(GetNextGroupId(groupId));
                if (onRefrash != null)
                {
                    onRefrash();
                }
            }

            return true;
        }

        // 获取一下组id
        public int GetNextGroupId( int groupId )
        {
            // Wraps to 2 rather than 1. Example with group IDs up to 3: 1→2, 2→3, 3→2; any groupId
            // at or above the max, or an empty table (max stays -1), gives 2.
            int maxGroupId = -1;
            int startGroupId = 2;

            foreach (var item in loginDic.Values)
            {
                if (maxGroupId < item.GroupId)
                {
                    maxGroupId = item.GroupId;
                }
            }

            if (groupId < maxGroupId)
            {
                return groupId + 1;
            }
            else
            {
                return startGroupId;
            }
        }
        #endregion

        #region 通用方法
        private void Clear()
        {
            // Clears the static reference so later Instance reads see null until a new manager is
            // built.
            LoginManager.Instance = null;

            EventNotificationCenter.GetInstance().RemoveListener( "Manager_Init", new EventNotificationCenter.Callback(InitConfig));
            EventNotificationCenter.GetInstance().RemoveListener( "fetch_player_info", new EventNotificationCenter.Callback<JsonValue>(LoadNetInfo));
            EventNotificationCenter.GetInstance().RemoveListener( "Manager_Clear", new EventNotificationCenter.Callback(Clear));
            EventNotificationCenter.GetInstance().RemoveListener( "across_day", new EventNotificationCenter.Callback(OnAcrossDay));
        }
        #endregion

        #region 网络指令
        public void GetRewardCommand( int activeID, int configID )
        {
            // On success the callback records the claim, checks group completion, attaches the
            // locally configured reward, hands the currency to RewardManager and then recomputes
            // the tip. An unknown configID throws at the loginDic lookup.
            SocketNetCommand command = new SocketNetCommand( 21962, ( json ) =>
             {
                 AddLoginInfo( activeID, configID );
                 // Runs after AddLoginInfo so the just-claimed config counts as claimed in the
                 // group check.
                 CheckUpdate( loginDic[configID].GroupId, loginDic[configID].Day, activeID );
                 // The reward comes from the local config and is merged into the server response
                 // before RewardManager processes it.
                 json.Add("rewardInfo", loginDic[configID].Reward.ToJson());
                 GetSuccess( json );
                 Refresh();
             }, null );
            // The request carries only the config ID; activeID is used solely in the callback.
            command.AddField( "id", configID );
            SocketDelayManager.Instance.SendDelay( command, false );
        }

        private void GetSuccess( JsonValue json )
        {
            BJDebug.LogCG(this, BJFramework.JsonUtility.ToString(json));
            RewardManager.Instance.ProcessCurrency(json, null, null);
        }
        #endregion

        #region 属性与接口
        public static LoginManager Instance { get; private set; }

        /// <summary>
        /// Written by LoadNetInfo and Refresh only.
        /// </summary>
        public bool Tips { get; private set; }

        /// <summary>
        /// Raised with (activeID, configID) after a claim is stored.
        /// </summary>
        public SystemDelegate.DoubleIntDelegate changeGetEvent;
        /// <summary>
        /// Raised once per activity with its ID on each day change.
        /// </summary>
        public SystemDelegate.IntDelegate onNextTime;
        /// <summary>
        /// Raised after an activity moves to its next group.
        /// </summary>
        public SystemDelegate.VoidDelegate onRefrash;
        #endregion
    }
}
