using System;
using UnityEngine;

/// <summary>
/// The server clock (Unix seconds), kept as an offset from the device clock and synced from every
/// reply; the server's time zone and week day; and the daily reset, broadcast as "across_day".
/// </summary>
public class GameManager : MonoBehaviour
{
    private const long DAY_SECONDS = 24 * 60 * 60;

    private static GameManager instance_ = null;

    private long timeOffset_ = 0;
    private int timeZone_ = 0;
    private int weekDay_ = 0;
    private long resetTime_ = 0;
    private bool isCheckAcrossDay_ = false;

    void Awake()
    {
        instance_ = this;
    }

    public static GameManager GetInstance()
    {
        return instance_;
    }

    public long GetCurrentTime()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + timeOffset_;
    }

    public void SetCurrentTime(long time)
    {
        timeOffset_ = time - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public void SetTimeZone(int timeZone)
    {
        timeZone_ = timeZone;
    }

    public int GetTimeZone()
    {
        return timeZone_;
    }

    public void SetWeekDay(int weekDay)
    {
        weekDay_ = weekDay;
    }

    public int GetWeekDay()
    {
        return weekDay_;
    }

    /// <summary>
    /// The next daily reset, in server seconds.
    /// </summary>
    public void SetResetTime(long time)
    {
        resetTime_ = time;
    }

    /// <summary>
    /// Starts watching the clock: each time it passes the reset time, "across_day" is broadcast
    /// once and the reset moves a day on.
    /// </summary>
    public void AcrossDay()
    {
        isCheckAcrossDay_ = true;
    }

    void Update()
    {
        if (isCheckAcrossDay_ && resetTime_ > 0 && GetCurrentTime() >= resetTime_)
        {
            resetTime_ += DAY_SECONDS;
            EventNotificationCenter.GetInstance().Broadcast("across_day");
        }
    }
}
