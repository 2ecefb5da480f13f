/*
 * Adds a DateTime extension giving whole seconds since the Unix epoch in UTC.
 */
using System;

public static class TimeHelper
{
    public static long ConvertToLong(this DateTime dt)
    {
        //转化为距1970年1月1日0点0分0秒0毫秒的时间差（秒数）
        return (long)(dt.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
    }
}
