/*
 * A leaderboard event with a schedule attached, plus a static store of leaderboard points.
 * Instances come from FromStatic, which copies a static template and attaches a schedule. Points
 * from server responses are merged into per-event dictionaries for users and for guilds. The
 * current-event getters map the active event to its master event ID before reading those
 * dictionaries, so points must be stored under the master ID to be found. A per-event seen flag is
 * kept in player prefs as a timestamp.
 */
using System.Collections.Generic;

public class LeaderboardEvent : GSLeaderboardEvent, ISchedulable
{
    public GSSchedule schedule { get; set; }

    public static GSLeaderboardEvent currentEvent
    {
        // The event whose schedule is in its main phase, or whatever GetPhase gives when none is.
        get { return GSSchedule.GetPhase<LeaderboardEvent>(ScheduleState.MainPhase); }
    }

    #region ISchedulable

    string ISchedulable.Title { get { return Title; } }
    string ISchedulable.Desc { get { return Desc; } }
    string ISchedulable.MainBackgroundImage { get { return MainBackgroundImage; } }
    string ISchedulable.ActionButtonImage { get { return ActionButtonImage; } }
    string ISchedulable.InfoTooltipID { get { return InfoTooltipID; } }
    string ISchedulable.RulesTitleText { get { return RulesTitleText; } }
    string ISchedulable.RulesTooltipHeaderText { get { return RulesTooltipHeaderText; } }
    string ISchedulable.RulesTooltipInfoText { get { return RulesTooltipInfoText; } }

    /// <summary>
    /// Serializing the template and deserializing it as the subclass makes a new object, so setting
    /// the schedule does not touch the shared template. Members that JSON skips are not carried
    /// over.
    /// </summary>
    public static GSLeaderboardEvent FromStatic(string id, GSSchedule schedule)
    {
        GSLeaderboardEvent template = GSStaticData<GSLeaderboardEvent>.ByID(id);
        string str = Newtonsoft.Json.JsonConvert.SerializeObject(template);
        LeaderboardEvent ctrl = Newtonsoft.Json.JsonConvert.DeserializeObject<LeaderboardEvent>(str);
        ctrl.schedule = schedule;
        return ctrl;
    }

    #endregion ISchedulable

    #region Seen

    /// <summary>
    /// Compares against the stored timestamp, so this is a rolling window from the last MarkSeen
    /// rather than a calendar day. It defaults to 0 when the event was never marked.
    /// </summary>
    public bool SeenToday
    {
        get
        {
            int timestamp = BlitzPlayerPrefs.GetInt("LeaderboardEvent seen" + this.id, 0);
            return DBTimeHelper.GetCurrentDBTimestamp() - timestamp < SECONDS_IN_ONE_DAY;
        }
    }

    public void MarkSeen()
    {
        BlitzPlayerPrefs.SetInt("LeaderboardEvent seen" + this.id, (int)DBTimeHelper.GetCurrentDBTimestamp());
    }

    #endregion Seen

    #region Badge

    /// <summary>
    /// Every phase is handled as a no-op, so clicking the badge does nothing.
    /// </summary>
    public void BadgeClicked()
    {
        switch (schedule.state)
        {
            case ScheduleState.PrePhase:
                break;

            case ScheduleState.MainPhase:
                break;

            case ScheduleState.PostPhase:
                break;
        }
    }

    public bool BadgeVisible()
    {
        return schedule.showsHudBadge == (int)HudBadgeMode.Enabled;
    }

    public void UpdateNotifications() { }

    #endregion Badge


	private static Dictionary<string, Dictionary<int, int>> s_UserLeaderboardEntries = new Dictionary<string, Dictionary<int, int>>();
    private static Dictionary<string, Dictionary<int, int>> s_GuildLeaderboardEntries = new Dictionary<string, Dictionary<int, int>>();
    /// <summary>
    /// Merges rather than replaces: IDs in the response overwrite their points, and IDs not in the
    /// response keep their earlier values. A null or empty list leaves that side unchanged.
    /// </summary>
    public static void UpdateEntries(string eventID, ServerObjects.ServerObj_Response response)
    {
        if (response.users != null && response.users.Count > 0)
        {
            Dictionary<int, int> eventEntries = null;
            if (!s_UserLeaderboardEntries.TryGetValue(eventID, out eventEntries))
            {
                eventEntries = new Dictionary<int, int>();
                s_UserLeaderboardEntries[eventID] = eventEntries;
            }

            foreach (var entry in response.users)
            {
                eventEntries[entry.userID] = entry.points;
            }
        }

        if (response.guilds != null && response.guilds.Count > 0)
        {
            Dictionary<int, int> eventEntries = null;
            if (!s_GuildLeaderboardEntries.TryGetValue(eventID, out eventEntries))
            {
                eventEntries = new Dictionary<int, int>();
                s_GuildLeaderboardEntries[eventID] = eventEntries;
            }

            foreach (var entry in response.guilds)
            {
                eventEntries[entry.guildID] = entry.points;
            }
        }

    }

    /// <summary>
    /// Returns 0 when no event is in its main phase.
    /// </summary>
    public static int GetCurrentEventPointsForUser(int userID)
    {
        if (currentEvent != null)
        {
            string masterId = GSSchedule.GetMasterEventID(currentEvent.id);
            return GetEventPointsForUser(masterId, userID);
        }
        return 0;
    }

    /// <summary>
    /// An unknown event or user gives 0 points.
    /// </summary>
    public static int GetEventPointsForUser(string eventID, int userID)
    {
        Dictionary<int,int> eventEntries = null;
        if (s_UserLeaderboardEntries.TryGetValue(eventID, out eventEntries))
        {
            int points = 0;
            eventEntries.TryGetValue(userID, out points);
            return points;
        }
        return 0;
    }

    public static int GetCurrentEventPointsForGuild(int guildID)
    {
        if (currentEvent != null)
        {
            string masterId = GSSchedule.GetMasterEventID(currentEvent.id);
            return GetEventPointsForGuild(masterId, guildID);
        }
        return 0;
    }

    public static int GetEventPointsForGuild(string eventID, int guildID)
    {
        Dictionary<int, int> eventEntries = null;
        if (s_GuildLeaderboardEntries.TryGetValue(eventID, out eventEntries))
        {
            int points = 0;
            eventEntries.TryGetValue(guildID, out points);
            return points;
        }
        return 0;
    }
}
