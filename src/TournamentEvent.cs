using System.Collections.Generic;

/// <summary>
/// A scheduled tournament. currentState holds the player's standing in the running tournament,
/// as the tournament menu last received it from the server.
/// </summary>
public class TournamentEvent : GSTournamentEvent, ISchedulable
{
    public class State
    {
        public int personalTrophies;
    }

    public static State currentState;

    public GSSchedule schedule { get; set; }

    public static TournamentEvent currentEvent
    {
        get { return GSSchedule.GetPhase<TournamentEvent>(ScheduleState.MainPhase); }
    }

    public static TournamentEvent FromStatic(string id, GSSchedule schedule)
    {
        // A JSON round trip keeps the static row untouched when the schedule is set.
        string json = Newtonsoft.Json.JsonConvert.SerializeObject(GSStaticData<GSTournamentEvent>.ByID(id));
        TournamentEvent tournament = Newtonsoft.Json.JsonConvert.DeserializeObject<TournamentEvent>(json);
        tournament.schedule = schedule;
        return tournament;
    }

    /// <summary>
    /// Carries the skill cooldowns of the tournament's earlier battles over to both teams.
    /// </summary>
    public void ApplyCooldowns(Dictionary<int, BattleCharacter> heroes, Dictionary<int, Dictionary<int, BattleCharacter>> enemies)
    {
        List<BattleCharacter> units = new List<BattleCharacter>(heroes.Values);
        foreach (Dictionary<int, BattleCharacter> group in enemies.Values)
        {
            units.AddRange(group.Values);
        }
        foreach (BattleCharacter unit in units)
        {
            List<int> cooldowns;
            if (unit != null && s_Cooldowns.TryGetValue(CooldownKey(unit), out cooldowns))
            {
                for (int i = 0; i < unit.activeSkills.Count && i < cooldowns.Count; i++)
                {
                    unit.activeSkills[i].currentCooldown = cooldowns[i];
                }
            }
        }
        // This battle's end keeps both teams' cooldowns for the next one.
        BattleManager.onBattleOver += (win, usedHeroes, defeated) =>
        {
            foreach (BattleCharacter unit in units)
            {
                if (unit != null)
                {
                    s_Cooldowns[CooldownKey(unit)] = unit.activeSkills.ConvertAll(x => x.currentCooldown);
                }
            }
        };
    }

    /// <summary>
    /// Skill cooldowns at the end of the tournament's last battle, by team and unitID, in
    /// activeSkills order.
    /// </summary>
    private static Dictionary<string, List<int>> s_Cooldowns = new Dictionary<string, List<int>>();

    private static string CooldownKey(BattleCharacter unit)
    {
        return (unit.isHeroTeam ? "hero " : "enemy ") + unit.character.unitID;
    }

    public void BadgeClicked()
    {
        EventMenuOpener.Open(this);
    }

    public bool BadgeVisible()
    {
        return schedule.showsHudBadge == (int)HudBadgeMode.Enabled;
    }

    public void UpdateNotifications()
    {
    }

    public void MarkSeen()
    {
    }

    string ISchedulable.Title { get { return Title; } }
    string ISchedulable.Desc { get { return Desc; } }
    string ISchedulable.MainBackgroundImage { get { return MainBackgroundImage; } }
    string ISchedulable.ActionButtonImage { get { return ActionButtonImage; } }
    string ISchedulable.InfoTooltipID { get { return InfoTooltipID; } }
    string ISchedulable.RulesTitleText { get { return RulesTitleText; } }
    string ISchedulable.RulesTooltipHeaderText { get { return RulesTooltipHeaderText; } }
    string ISchedulable.RulesTooltipInfoText { get { return RulesTooltipInfoText; } }
}
