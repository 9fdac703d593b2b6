/*
 * Drives the schedule table with hand-written JSON tables and a clock set in seconds from the
 * schedules' start. Each schedule row names an item id and a type name, and GSSchedule resolves it
 * against that type's table. It then filters the results by phase window, player level, held keys
 * and test group, and orders them by priority. The item tables are usually loaded before
 * GSSchedule. The unresolved-schedule test shows that an item row added later is still picked up
 * on the next query.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class ScheduleTests : TableTest
{
    [Fact]
    public void CurrentDate_BuildsEachEventFromItsTypeName_HighestPriorityFirst()
    {
        // The period table is loaded empty, so this ExpEvent has no running or next period.
        GSExpEvent.LoadFromText("[{'id':'xp1','BattleXP':2,'periodID':'P'}]");
        GSExpEventPeriod.LoadFromText("[]");
        GSStoreEvent.LoadFromText("[{'id':'se1','daily':1},{'id':'se2'}]");
        // Priorities are 1 for a, 5 for b and none for c, so the expected order b, a, c puts the
        // highest first and the unprioritised row last.
        GSSchedule.LoadFromText("[" + Sched("a", "xp1", "ExpEvent", ",'priority':1") + "," +
            Sched("b", "se1", "StoreEvent", ",'priority':5") + "," + Sched("c", "se2", "StoreEvent") + "]");
        // Three hours past the start, which the phase theory below places inside the main phase.
        SetNow(3 * 3600);

        List<ISchedulable> all = GSSchedule.GetSchedulablesForCurrentDate();

        Assert.Equal(new[] { "b", "a", "c" }, all.Select(x => x.schedule.id));
        ExpEvent xp = Assert.Single(GSExpEvent.GetSchedulablesForCurrentDate());
        // The typed query returns the very object in the combined list, so both lookups share one
        // built instance; the JSON integer BattleXP 2 reads back as 2f.
        Assert.Same(all[1], xp);
        Assert.Equal(2f, xp.BattleXP);
        Assert.Same(xp, ExpEvent.currentEvent);
        // Only se1 carries 'daily':1, so se2 is left out of the daily list.
        Assert.Equal("se1", Assert.Single(GSStoreEvent.GetDailyStoreEvents()).id);
    }

    /// <summary>
    /// The boundaries trace as follows: -7200 is already PrePhase while -7201 is still Future, 0 is
    /// MainPhase, 21600 is PostPhase and 27000 is Ended. Listing is checked on both sides of that
    /// window.
    /// </summary>
    [Theory]
    [InlineData(-7201, ScheduleState.Future, false)]
    [InlineData(-7200, ScheduleState.PrePhase, true)]
    [InlineData(0, ScheduleState.MainPhase, true)]
    [InlineData(21600, ScheduleState.PostPhase, true)]
    [InlineData(27000, ScheduleState.Ended, null)]
    [InlineData(27001, ScheduleState.Ended, false)]
    public void PhaseByDate_AndListedOnlyInsideThePreToPostWindow(int secondsFromStart, ScheduleState state, bool? listed)
    {
        GSNews.LoadFromText("[{'id':'n1'}]");
        GSSchedule.LoadFromText("[" + Sched("a", "n1", "News") + "]");
        SetNow(secondsFromStart);

        Assert.Equal(state, GSSchedule.ByID("a").state);
        // A null expectation, used at exactly 27000, skips the listing check and tests only the
        // state.
        if (listed.HasValue)
        {
            Assert.Equal(listed.Value, GSSchedule.GetSchedulablesForCurrentDate<News>().Count == 1);
        }
    }

    [Theory]
    [InlineData(-1, "'minPlayerLevel':2", false, false)]
    [InlineData(100, "'minPlayerLevel':2", false, true)]
    [InlineData(100, "'minPlayerLevel':3", false, false)]
    [InlineData(100, "'maxPlayerLevel':2", false, true)]
    [InlineData(100, "'maxPlayerLevel':1", false, false)]
    [InlineData(100, "'minPlayerLevel':5,'hudBadgeVisibleLevel':2", true, true)]
    [InlineData(100, "'hudBadgeVisibleLevel':3", true, false)]
    [InlineData(100, "'keyRequired':7", false, true)]
    [InlineData(100, "'keyRequired':8", false, false)]
    [InlineData(-1, "'keyRequired':7", false, false)]
    [InlineData(100, "'abTestGroup':'A'", false, true)]
    [InlineData(100, "'abTestGroup':'B'", false, false)]
    public void Gates_LevelKeyAndTestGroup(long userExp, string fields, bool trackerBadges, bool listed)
    {
        // Level thresholds are 0, 100 and 300 exp, so userExp 100 gives level 2; that passes min 2
        // and max 2 but fails min 3 and max 1.
        AccountLevelObj.LoadFromText("[{'id':'1','level':1,'exp':0},{'id':'2','level':2,'exp':100},{'id':'3','level':3,'exp':300}]");
        // A userExp of -1 makes no user and sets no test group here, and every -1 row expects the
        // gated schedule to stay unlisted.
        if (userExp >= 0)
        {
            // The key dictionary holds key 7 with a count of 1, so 'keyRequired':7 passes and 8
            // fails.
            BlitzHelper.currentUser = new LocalUser(1, "u", "p", userExp, null, null, null, new Dictionary<int, int> { { 7, 1 } },
                null, null, null, 0, 0, 0, null, null, null, null, null, 0, null, null, 0, 0, null, null, null);
            BlitzPlayerPrefs.SetString("abTest", "A");
        }
        GSNews.LoadFromText("[{'id':'n1'}]");
        GSSchedule.LoadFromText("[" + Sched("a", "n1", "News", "," + fields) + "]");
        SetNow(0);

        // On the tracker-badge query, hudBadgeVisibleLevel is the gate: level 2 shows even with
        // minPlayerLevel 5, while 3 hides.
        List<ISchedulable> found = trackerBadges ? GSSchedule.GetSchedulablesForTrackerBadges() : GSSchedule.GetSchedulablesForCurrentDate();

        Assert.Equal(listed, found.Count == 1);
    }

    [Fact]
    public void UnresolvedSchedules_AreSkipped_AndAMissingRowIsTriedAgainLater()
    {
        GSNews.LoadFromText("[]");
        // The news table lacks n1 and the ChallengeEvent table is not loaded, so both rows are
        // skipped rather than failing the query.
        GSSchedule.LoadFromText("[" + Sched("a", "n1", "News") + "," + Sched("b", "x", "ChallengeEvent") + "]");
        SetNow(0);

        Assert.Empty(GSSchedule.GetSchedulablesForCurrentDate());
        Assert.Null(GSSchedule.GetSchedulableByItem("nope"));

        // Only the news table is reloaded, not GSSchedule, yet the next query resolves row a, so a
        // miss is not remembered.
        GSNews.LoadFromText("[{'id':'n1'}]");
        Assert.Equal("n1", Assert.IsType<News>(Assert.Single(GSSchedule.GetSchedulablesForCurrentDate())).id);
    }

    [Fact]
    public void Links_GroupSchedulesAndNameTheMasterEvent_UntilTheTableIsReloaded()
    {
        GSNews.LoadFromText("[{'id':'n1'},{'id':'n2'}]");
        GSSchedule.LoadFromText("[" + Sched("a", "n1", "News", ",'linkingId':'M'") + "," +
            Sched("b", "n2", "News", ",'linkingId':'M'") + "," + Sched("c", "n3", "News") + "]");

        // Rows sharing linkingId M come back as their items in table order; c has no link and its
        // n3 is not in the table.
        Assert.Equal(new[] { "n1", "n2" }, GSSchedule.ByLinkID("M").Select(x => ((News)x).id));
        Assert.Equal("M", GSSchedule.GetMasterEventID("n2"));
        // An item without a linked schedule gives an empty string, not null.
        Assert.Equal("", GSSchedule.GetMasterEventID("zz"));

        // Reloading the schedule table rebuilds the link index, so the old M group is gone.
        GSSchedule.LoadFromText("[" + Sched("a", "n1", "News", ",'linkingId':'N'") + "," + Sched("b", "n2", "News", ",'linkingId':'N'") + "]");
        Assert.Empty(GSSchedule.ByLinkID("M"));
        Assert.Equal("N", GSSchedule.GetMasterEventID("n2"));
    }

    [Theory]
    [InlineData(3600, null, null)]
    [InlineData(3601, "p1", null)]
    [InlineData(7200, null, null)]
    [InlineData(9000, null, "p2")]
    public void ExpEventPeriods_BoundsAreExclusive_NextOnlyBetweenPeriods(int secondsFromStart, string running, string next)
    {
        GSExpEvent.LoadFromText("[{'id':'xp1','periodID':'P'}]");
        // Period q belongs to period id Q, so it never counts for xp1 even though it spans every
        // tested time.
        GSExpEventPeriod.LoadFromText("[{'id':'p1','periodID':'P','timeOn':3600,'timeOff':7200}," +
            "{'id':'p2','periodID':'P','timeOn':10800,'timeOff':14400},{'id':'q','periodID':'Q','timeOn':0,'timeOff':20000}]");
        GSSchedule.LoadFromText("[" + Sched("a", "xp1", "ExpEvent") + "]");
        // At 3600 and 7200 no period runs, so both bounds are exclusive. At 3601 p1 runs and no
        // next is reported. At 9000, between p1 and p2, the next is p2.
        SetNow(secondsFromStart);

        ExpEvent xp = Assert.Single(GSExpEvent.GetSchedulablesForCurrentDate());

        Assert.Equal(running, xp.CurrentlyRunningPeriod()?.id);
        Assert.Equal(next, xp.NextPeriod()?.id);
    }
}
