using System;

/// <summary>
/// Base of the tests that load static tables: every test starts and ends with no tables, no login
/// time, no user and no player prefs. Inline JSON uses single quotes, which Json.NET accepts.
/// </summary>
public abstract class TableTest : IDisposable
{
    /// <summary>Start of the schedules that Sched writes; they end 6 hours later.</summary>
    protected static readonly DateTime Start = new DateTime(2024, 1, 10, 12, 0, 0, DateTimeKind.Utc);

    protected TableTest()
    {
        Reset();
    }

    public void Dispose()
    {
        Reset();
    }

    private static void Reset()
    {
        GSStaticData.ClearAllTables();
        DBTimeHelper.Reset();
        BlitzHelper.currentUser = null;
        UnityEngine.PlayerPrefs.DeleteAll();
        DB.AccountLevelDB.Reset();
    }

    protected static void SetNow(int secondsFromStart)
    {
        DBTimeHelper.SetLoginTime(new DateTimeOffset(Start).ToUnixTimeSeconds() + secondsFromStart);
    }

    /// <summary>A schedule row from 12:00 to 18:00, with a 2 hour pre phase and a 1.5 hour post phase.</summary>
    protected static string Sched(string id, string itemId, string eventType, string fields = "")
    {
        return "{'id':'" + id + "','scheduleItemID':'" + itemId + "','event_type':'" + eventType +
            "','start':'2024-01-10T12:00:00Z','end':'2024-01-10T18:00:00Z','prePhaseHours':2,'postPhaseHours':1.5" +
            fields + "}";
    }
}
