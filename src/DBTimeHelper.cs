using System;
using UnityEngine;

/// <summary>
/// The server database's clock. Login hands over the server time; afterwards the current server time
/// is that time plus the real time passed since.
/// </summary>
public static class DBTimeHelper
{
    private const int SECONDS_IN_DAY = 24 * 60 * 60;

    public static bool initialized;

    private static long s_LoginTimestamp;
    private static float s_LoginRealtime;

    public static void SetLoginTime(long timestamp)
    {
        s_LoginTimestamp = timestamp;
        s_LoginRealtime = Time.realtimeSinceStartup;
        initialized = true;
    }

    public static void Reset()
    {
        s_LoginTimestamp = 0;
        s_LoginRealtime = 0f;
        initialized = false;
    }

    /// <summary>
    /// Seconds since 1970 (UTC) on the server's clock; 0 before login.
    /// </summary>
    public static long GetCurrentDBTimestamp()
    {
        if (!initialized)
        {
            return 0;
        }
        return s_LoginTimestamp + (long)(Time.realtimeSinceStartup - s_LoginRealtime);
    }

    public static DateTime GetCurrentDBDateTime()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(GetCurrentDBTimestamp());
    }

    /// <summary>
    /// Seconds from now until the timestamp; negative when it has passed.
    /// </summary>
    public static float SecondsUntilTimestamp(long timestamp)
    {
        return timestamp - GetCurrentDBTimestamp();
    }

    /// <summary>
    /// Seconds until the next midnight (UTC) on the server's clock.
    /// </summary>
    public static int GetSecsTillNextDay()
    {
        return SECONDS_IN_DAY - (int)(GetCurrentDBTimestamp() % SECONDS_IN_DAY);
    }
}
