/*
 * Tests the event tables loaded from inline JSON: the bonus text of point rules, the grouping of
 * rules by event and type, leaderboard rewards found by event, type and rank, and the progression
 * goals of a scheduled event. Each test loads the tables it reads before it queries them.
 */
using System.Linq;
using Xunit;

public class EventTableTests : TableTest
{
    /// <summary>
    /// Of these rows only 'a' (ranks 1-10) and 'b' (ranks 11-50) are for event L and type user, so
    /// a rank lookup for that pair can only return one of them.
    /// </summary>
    private const string Rewards = "[{'id':'d','leaderboardEventID':'M','type':'user','startRank':1,'endRank':10}," +
        "{'id':'c','leaderboardEventID':'L','type':'guild','startRank':1,'endRank':10}," +
        "{'id':'a','leaderboardEventID':'L','type':'user','startRank':1,'endRank':10}," +
        "{'id':'b','leaderboardEventID':'L','type':'user','startRank':11,'endRank':50}]";

    [Theory]
    [InlineData("'rule':'HasHero','variable':9,'value':1.5", "Disp Name x1.5")]
    [InlineData("'rule':'HasAffinity','strVar':'fire','value':2", "fire x2")]
    [InlineData("'rule':'8','variable':4,'value':1.25", "Epic x1.25")]
    [InlineData("'rule':'HasRace','strVar':'orc','value':3", "Data_GSCharacter_race_orc x3")]
    [InlineData("'rule':'Bogus','value':3", "")]
    public void BonusText_NamesWhatTheRuleRewards(string fields, string expected)
    {
        // Loaded before the rules because the HasHero text is built from class 9's displayName and
        // name, giving "Disp Name".
        GSCharacter.LoadFromText("[{'id':'c9','classID':9,'name':'Name','displayName':'Disp'}]");
        GSEventPointRules.LoadFromText("[{'id':'r'," + fields + "}]");

        Assert.Equal(expected, GSEventPointRules.ByID("r").GetBonusText());
    }

    [Fact]
    public void PointRules_GroupedByEvent_FilteredByType()
    {
        GSEventPointRules.LoadFromText("[{'id':'1','event_id':'e','rule':'HasRace'},{'id':'2','event_id':'f','rule':'HasRace'}," +
            "{'id':'3','event_id':'e','rule':'HasHero'},{'id':'4','event_id':'e','rule':'RaceKilled'}]");

        Assert.Equal(new[] { "1", "3", "4" }, GSEventPointRules.ByEventID("e").Select(r => r.id));
        // An unknown event gives an empty sequence, unlike ByEventIdAndType, which returns null.
        Assert.Empty(GSEventPointRules.ByEventID("none"));
        // Rule 4 (RaceKilled) is left out because its type is not asked for. The result comes out
        // as 1 then 3 even though HasHero is passed first.
        Assert.Equal(new[] { "1", "3" }, GSEventPointRules.GetEventRulesByType("e",
            GSEventPointRules.RuleType.HasHero, GSEventPointRules.RuleType.HasRace).Select(r => r.id));
    }

    /// <summary>
    /// Rank 10 still returns 'a' and rank 11 returns 'b'. Rank 51 is past 'b''s endRank of 50 and
    /// returns null, hence the ?.id.
    /// </summary>
    [Theory]
    [InlineData(1, "a")]
    [InlineData(10, "a")]
    [InlineData(11, "b")]
    [InlineData(51, null)]
    public void LeaderboardReward_ByRank_BothBoundsInclusive(int rank, string expected)
    {
        GSLeaderboardEventReward.LoadFromText(Rewards);

        Assert.Equal(expected, GSLeaderboardEventReward.ByEventIdTypeAndRank("L", "user", rank)?.id);
    }

    [Fact]
    public void LeaderboardRewards_ByEventAndType_FollowTheTypeAsked()
    {
        GSLeaderboardEventReward.LoadFromText(Rewards);

        Assert.Equal(new[] { "a", "b" }, GSLeaderboardEventReward.ByEventIdAndType("L", "user").Select(r => r.id));
        Assert.Equal(new[] { "c" }, GSLeaderboardEventReward.ByEventIdAndType("L", "guild").Select(r => r.id));
        Assert.Equal(new[] { "d" }, GSLeaderboardEventReward.ByEventIdAndType("M", "user").Select(r => r.id));
        // The pair M and guild matches no row and yields null rather than an empty list.
        Assert.Null(GSLeaderboardEventReward.ByEventIdAndType("M", "guild"));
    }

    [Fact]
    public void ProgressionEvent_FromSchedule_SortsItsOwnGoalsByRequiredCount()
    {
        GSProgressionEvent.LoadFromText("[{'id':'pe','progressionType':'item'}]");
        GSProgressionEventGoal.LoadFromText("[{'id':'g1','progressionEventID':'pe','goalType':'personal','requiredCount':30}," +
            "{'id':'g2','progressionEventID':'pe','goalType':'shared','requiredCount':5}," +
            "{'id':'g3','progressionEventID':'pe','goalType':'personal','requiredCount':10}," +
            "{'id':'g4','progressionEventID':'other','goalType':'personal','requiredCount':1}]");
        GSSchedule.LoadFromText("[" + Sched("a", "pe", "ProgressionEvent") + "]");
        SetNow(0);

        // Assert.Single fails unless exactly one current ProgressionEvent comes out of the
        // schedule.
        ProgressionEvent progression = Assert.Single(GSSchedule.GetSchedulablesForCurrentDate<ProgressionEvent>());

        Assert.Equal(GSProgressionEvent.ProgressionType.item, progression.progressionType);
        Assert.Equal(new[] { "g3", "g1" }, progression.GetSortedPersonalGoals().Select(g => g.id));
        Assert.Equal(new[] { "g2" }, progression.GetSortedSharedGoals().Select(g => g.id));
        Assert.Equal("g2", progression.GetGoalDataByID("g2").id);
        Assert.Null(progression.GetGoalDataByID("g4"));
    }
}
