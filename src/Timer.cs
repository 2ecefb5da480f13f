/*
 * Wraps InvokeRepeating in a component that reports real elapsed seconds to a callback. Create
 * attaches or reuses a Timer and stores the callback, start delay and repeat rate. StartTimer
 * schedules OnTimeElapse, which measures time since the previous tick with realtimeSinceStartup,
 * and StopTimer or OnDestroy cancels it. The static helpers turn second counts into clock or
 * localized relative text and Unix second stamps into local DateTime, using GameManager's current
 * time for day and expiry checks.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
    /// <summary>
    /// Receives the real-time seconds since the previous tick, or since StartTimer or SetTime for
    /// the first tick.
    /// </summary>
    public delegate void TimeTickDel(float time);
    public TimeTickDel TickDelegate { get; set; }

    float m_lastInterval;
    GameObject m_Obj;
    float waitTime;
    float repeatRate;
	
	///创建一个新的计时器
    public static Timer Create(GameObject obj, TimeTickDel del)
    {
        return Create(obj, del, 0.0f, 1.0f, string.Empty);
    }
    public static Timer Create(GameObject obj, TimeTickDel del, string tname)
    {
        return Create(obj, del, 0.0f, 1.0f, tname);
    }
    public static Timer Create(GameObject obj, TimeTickDel del, float time, float repeat, string tname = "")
    {
        // A null object logs and returns null, so callers must check the result before calling
        // StartTimer.
        if (obj == null)
        {
            BJDebug.LogCR("obj is null");
            return null;
        }

        Timer comp = null;
        //未指定名称时复用已有组件,否则使用AddComponent创建一个新的脚本对象
        if (string.IsNullOrEmpty(tname))
        {
            //如果存在,使用GetComponent()获得该组件
            comp = obj.GetComponent<Timer>();
            // With no name, a second Create on the same object reuses the first Timer and
            // overwrites its callback and timing; a name only forces a new component and is not
            // stored.
            if (comp == null)
            {
                comp = obj.AddComponent<Timer>();
            }
        }
        else
        {
            comp = obj.AddComponent<Timer>();
        }

        comp.m_Obj = obj;
        comp.TickDelegate = del;
        comp.waitTime = time;
        comp.repeatRate = repeat;

        return comp;
    }

    ///启动定时器
    public void StartTimer()
    {
        // The baseline is taken before scheduling so the first elapse counts from this call, and
        // StopTimer clears any earlier schedule so repeated starts never stack invocations.
        m_lastInterval = Time.realtimeSinceStartup;
        StopTimer();
        // The method is found by its name string, so renaming OnTimeElapse silently stops ticks.
        InvokeRepeating("OnTimeElapse", waitTime, repeatRate);
    }
    ///设置启动的时间
    public void SetTime()
    {
        m_lastInterval = Time.realtimeSinceStartup;
    }

    ///计时器流逝的时间
    void OnTimeElapse()
    {
        // A tick on an inactive object is skipped without moving the baseline, so with a 1 second
        // rate and three skipped ticks, the next active tick reports about 4 seconds.
        if (m_Obj.activeInHierarchy == false) return;

        float time = Time.realtimeSinceStartup;
        float elapse = time - m_lastInterval;
        m_lastInterval = time;

        if (TickDelegate != null)
        {
            TickDelegate(elapse);
        }
    }

    ///停止计时器
    public void StopTimer()
    {
        CancelInvoke("OnTimeElapse");
    }

    ///销毁
    private void OnDestroy()
    {

        StopTimer();
    }
    ///初始化
    public void StartTimer(GameObject Obj, TimeTickDel del)
    {
        // This overload always uses a 1 second delay and rate, replacing whatever Create stored.
        m_Obj = Obj;
        m_lastInterval = Time.realtimeSinceStartup;
        TickDelegate = del;
        waitTime = 1;
        repeatRate = 1;
        StartTimer();
    }
    /// <summary>
    /// 根据输入的秒返回格式化时间 00:00:00
    /// </summary>
    /// <param name="sec"></param>
    /// <param name="adjust">调整格式:true 01:30 false 00:01:30</param>
    /// <returns></returns>
    public static string GetFormatTime(long sec, bool adjust = false)
    {
        string formatTime = string.Empty;
        string mat = string.Empty;
        if (adjust) {
            // With adjust, a value under an hour gives unpadded minutes (90 gives 1:30) and an
            // hour or more gives unpadded hours (3725 gives 1:02:05); without adjust every field
            // has two digits (90 gives 00:01:30).
            if (sec < 3600)
            {
                mat = "{0}:{1:D2}";
                formatTime = string.Format(mat, sec / 60 % 60, sec % 60);
            }
            else mat = "{0}:{1:D2}:{2:D2}";
        }
        else {
            mat = "{0:D2}:{1:D2}:{2:D2}";
        }
        if (string.IsNullOrEmpty(formatTime))
        {
            formatTime = string.Format(mat, Mathf.FloorToInt((sec / 3600)), sec / 60 % 60, sec % 60);
        }
        return formatTime;
    }

    /// <summary>
    /// 根据输入的秒判断返回格式化时间(自动返回两种格式)
    /// </summary>
    /// <returns></returns>
    public static string GetFormatCostTime(int sec) {
        // 45 gives 45s, 120 gives 2:00 and 125 gives 2:05.
        if (sec < 60) { return string.Format("{0}s", sec); }
        else if (sec % 60 == 0) { return string.Format("{0}:00", sec/60); }
        else { return string.Format("{0}:{1:D2}", sec / 60, sec % 60); }
    }

    /// <summary>
    /// 根据开始结束时间返回时间差 
    /// </summary>
    /// <param name="start">当前服务器开始时间</param>
    /// <param name="end">当前服务器结束时间</param>
    /// <returns></returns>
    public static System.TimeSpan GetTimeSpan(long start, long end)
    {
        // Both stamps go through the same local epoch, so the span equals end minus start seconds:
        // 100 and 3700 give one hour.
        return ConvertIntDateTime(end).Subtract(ConvertIntDateTime(start));
    }

    public static System.TimeSpan GetTimeSpan(System.DateTime start, System.DateTime end)
    {
        return end.Subtract(start);
    }

    /// <summary>
    /// 根据提供的格式输出格式化时间
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static string DateTimeFormat(System.DateTime time, string dataMat)
    {
        return time.ToString(dataMat); //dataMat = "dd-mm-yy hh:mm:ss" or "MM/dd/yyyy"
    }

    /// <summary>
    /// 返回服务器时间
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string DateTimeFormatByKey(long d, string key)
    {
        return DateTimeFormat(ConvertIntDateTime(d), key);
    }
    ///将Unix时间戳转换为c#本地DateTime时间
    public static System.DateTime ConvertIntDateTime(long d)
    {
        System.DateTime time = System.DateTime.MinValue;
        // The local offset is taken for the epoch date itself, and the seconds are then added
        // without further zone adjustment.
        time = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).AddSeconds(d);
        return time;
    }

    /// <summary>
    /// 根据时间差输出差值文本提示(d:差值时间 def:时间差值(当前时间与服务器结束时间之差) isfuture:传进是否是一个有到期时间的倒计时参数)
    /// 一天以内用 hour_ago 一个月以内用 day_ago 更久用 full_date_format 格式显示
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string GetDescByTime(long d, long def, bool isfuture = false, bool isOutOfDate = false)
    {
        string desc = string.Empty;
        long min = 0;
        long hour = 0;
        long day = 0;
        string key = string.Empty;

        // The gift_expire_ prefix only changes the future-tense keys below.
        if(isOutOfDate) key = "gift_expire_";

        // Within 60 seconds either way the text is always min_ago_1 with 1, even for future times.
        // Exact bounds such as 60, 3600 or 86400, and any def of -60 or less, miss every range
        // test and reach the full-date branch.
        if (def < 60 && def > -60) { desc = string.Format(LanguageTool.GetText("min_ago_1"), 1); }
        else if (def > 60 && def < 60 * 60)
        {
            // Since def is under 3600 here, the modulo does not change the minute count: def 150
            // gives 2 and the min_ago_2 key.
            min = def / 60 % 60;
            if (!isfuture) {
                if (def < 120)
                { desc = string.Format(LanguageTool.GetText("min_ago_1"), min); }
                else desc = string.Format(LanguageTool.GetText("min_ago_2"), min);
            }
            else {
                if (def < 120)
                { desc = string.Format(LanguageTool.GetText(key + "after_min_1"), min); }
                else desc = string.Format(LanguageTool.GetText(key+"after_min_2"), min);
            }
        }
        else if (def > 60 * 60 && def < 60 * 60 * 24)
        { 
            hour = Mathf.FloorToInt(def/(60 * 60));
            if (!isfuture) {
                if (def < 60 * 60 *2) desc = string.Format(LanguageTool.GetText("hour_ago_1"), hour);
                else { desc = string.Format(LanguageTool.GetText("hour_ago_2"), hour); }
            }
            else {
                if (def < 60 * 60 * 2) desc = string.Format(LanguageTool.GetText(key + "after_hour_1"), hour);
                else { desc = string.Format(LanguageTool.GetText(key + "after_hour_2"), hour); }
            }
        }
        else if (def > 60 * 60 * 24 && def < 60 * 60 * 24 * 30)
        {
            day = Mathf.FloorToInt(def / (60 * 60 * 24));
            if (!isfuture)
            {
                if (def < 60 * 60 * 24 * 2) { desc = string.Format(LanguageTool.GetText("day_ago_1"), day); }
                else { desc = string.Format(LanguageTool.GetText("day_ago_2"), day); }
            }
            else
            {
                if (def < 60 * 60 * 24 * 2) { desc = string.Format(LanguageTool.GetText(key + "after_day_1"), day); }
                else { desc = string.Format(LanguageTool.GetText(key + "after_day_2"), day); }
            }
        }
        else
        {
            if (!isfuture)
            {
                desc = DateTimeFormatByKey(d, LanguageTool.GetText("full_date_format"));
            }
            else
            {
                desc = string.Format(LanguageTool.GetText("gift_expire_at"), DateTimeFormatByKey(d, LanguageTool.GetText("full_date_format")));
            }
        }
          return desc;
    }

    public static bool IsTimeOver(long createTime, long range)
    {
        // The check is inclusive at the boundary: a current time equal to createTime plus range
        // counts as over. All three values share GameManager's time units.
        return GameManager.GetInstance().GetCurrentTime() >= createTime + range;
    }

    /// <summary>
    /// 判断是否是今天
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static bool IsToday(long time)
    {
        return IsSameDay(time, GameManager.GetInstance().GetCurrentTime());
    }
    /// <summary>
    /// 时间戳转时间，判断是否是同一天
    /// </summary>
    /// <param name="time1"></param>
    /// <param name="time2"></param>
    /// <returns></returns>
    public static bool IsSameDay(long time1, long time2)
    {
        System.DateTime sTime = ConvertIntDateTime(time1);
        System.DateTime eTime = ConvertIntDateTime(time2);
        // Compares local calendar dates, so stamps two minutes apart across local midnight count
        // as different days.
        return (sTime.Year == eTime.Year) && (sTime.Month == eTime.Month) && (sTime.Day == eTime.Day);
    }
}
