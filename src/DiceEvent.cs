using System.Collections.Generic;

/// <summary>
/// A scheduled dice event: while it runs, dice items in the hero picker roll random heroes. The
/// event's dice are the GSDiceEventItem rows that name it.
/// </summary>
public class DiceEvent : GSEvent<DiceEvent>, ISchedulable
{
    public GSSchedule schedule { get; set; }

    public static DiceEvent currentEvent
    {
        get { return GSSchedule.GetPhase<DiceEvent>(ScheduleState.MainPhase); }
    }

    public List<GSDiceEventItem> items
    {
        get
        {
            List<GSDiceEventItem> dice = new List<GSDiceEventItem>();
            foreach (GSDiceEventItem item in GSStaticData<GSDiceEventItem>.data.Values)
            {
                if (item.diceEventID == id)
                {
                    dice.Add(item);
                }
            }
            return dice;
        }
    }

    public static DiceEvent FromStatic(string id, GSSchedule schedule)
    {
        // A JSON round trip keeps the static row untouched when the schedule is set.
        string json = Newtonsoft.Json.JsonConvert.SerializeObject(GSStaticData<DiceEvent>.ByID(id));
        DiceEvent dice = Newtonsoft.Json.JsonConvert.DeserializeObject<DiceEvent>(json);
        dice.schedule = schedule;
        return dice;
    }

    public void BadgeClicked()
    {
    }

    public bool BadgeVisible()
    {
        return false;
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
