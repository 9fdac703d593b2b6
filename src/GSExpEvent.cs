/*
 * Static data for an XP event: battle, potion and quest XP values and a periodID that names its
 * group of time windows. ExpEvent is the runtime, schedulable form of it. FromStatic copies a
 * template's fields, attaches a schedule and loads the matching periods. currentEvent asks
 * GSSchedule for the ExpEvent in its main phase. CurrentlyRunningPeriod and NextPeriod compare the
 * seconds elapsed since the schedule start with each period's timeOn and timeOff. Clicking the
 * badge opens the XP event menu only during the main phase.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

[Serializable]
public class GSExpEvent : GSEvent<GSExpEvent>
{
	public float BattleXP;
	public float PotionXP;
	public float QuestXP;
	public string periodID;

	public static List<ExpEvent> GetSchedulablesForCurrentDate()
	{
		return GSSchedule.GetSchedulablesForCurrentDate<ExpEvent>();
	}
}

public class ExpEvent : GSExpEvent, ISchedulable
{
    public GSSchedule schedule { get; set; }

    public List<GSExpEventPeriod> timePeriods;

    public static ExpEvent currentEvent
    {
        get
        {
            return GSSchedule.GetPhase<ExpEvent>(ScheduleState.MainPhase);
        }
    }

    public static ExpEvent FromStatic(string id, GSSchedule schedule)
	{
        // Fields are copied one by one, so a field added to GSExpEvent or its base stays at its
        // default in ExpEvent unless it is also copied here.
        var template = GSExpEvent.ByID(id);
		var expEvent = new ExpEvent();
		expEvent.id = template.id;
		expEvent.BattleXP = template.BattleXP;
		expEvent.PotionXP = template.PotionXP;
		expEvent.QuestXP = template.QuestXP;
		expEvent.title = template.title;
		expEvent.desc = template.desc;
		expEvent.mainBackgroundImage = template.mainBackgroundImage;
		expEvent.infoTooltipID = template.infoTooltipID;
		expEvent.schedule = schedule;
		expEvent.periodID = template.periodID;
		// Periods are loaded once, in the order GetAllOfPeriodID returns them; NextPeriod compares
		// neighbours in that order.
		expEvent.timePeriods = GSExpEventPeriod.GetAllOfPeriodID(expEvent.periodID);

		return expEvent;
	}
	
	public GSExpEventPeriod CurrentlyRunningPeriod()
	{
        var time = DBTimeHelper.GetCurrentDBDateTime();
        // Example: a schedule start of 10:00 and a current time of 10:05 give 300 seconds, which
        // matches a period with timeOn 0 and timeOff 600. Both bounds are exclusive, so at exactly
        // 0 or 600 seconds this period does not match.
        var offset = time.Subtract(schedule.start);
        foreach (var timePeriod in timePeriods)
        {
            if (offset.TotalSeconds > timePeriod.timeOn && offset.TotalSeconds < timePeriod.timeOff)
                return timePeriod;
        }


        return null;
	}
	
	public GSExpEventPeriod NextPeriod()
	{
        var time = DBTimeHelper.GetCurrentDBDateTime();
        var offset = time.Subtract(schedule.start);
        // The loop stops one short of Count so that i+1 stays in range. It finds the gap between
        // one period's end and the next period's start. Example: with periods 0–600 and 900–1200,
        // an offset of 700 returns the second period, while 100 or 1300 returns null.
        for( int i=0; i<timePeriods.Count-1; i++ )
        {
            var timePeriod = timePeriods[i];
            var nextTimePeriod = timePeriods[i+1];
            if (offset.TotalSeconds > timePeriod.timeOff && offset.TotalSeconds < nextTimePeriod.timeOn)
                return nextTimePeriod;
        }


		return null;
	}

	public void BadgeClicked()
    {
        switch (schedule.state)
        {
            case ScheduleState.PrePhase:
                break;
            case ScheduleState.MainPhase:
                // The menu receives this instance through its Setup callback.
                VillageManager.Instance.OpenMenu<Menu_EventXP>(VillageManager.MenuType.Menu_EventXP, (aMenu) => aMenu.Setup(this));
                break;
            case ScheduleState.PostPhase:
                break;
            default:
                break;
        }
    }

    public bool BadgeVisible()
    {
        // Visible in every schedule phase.
        return true;
    }

    public void UpdateNotifications()
    {
    }

    public void MarkSeen()
    {
    }

    /// <summary>
    /// These explicit interface members forward to the same-named properties on this object.
    /// </summary>
    string ISchedulable.Title { get { return Title; } }
    string ISchedulable.Desc { get { return Desc; } }
    string ISchedulable.MainBackgroundImage { get { return MainBackgroundImage; } }
    string ISchedulable.ActionButtonImage { get { return ActionButtonImage; } }
    string ISchedulable.InfoTooltipID { get { return InfoTooltipID; } }
    string ISchedulable.RulesTitleText { get { return RulesTitleText; } }
    string ISchedulable.RulesTooltipHeaderText { get { return RulesTooltipHeaderText; } }
    string ISchedulable.RulesTooltipInfoText { get { return RulesTooltipInfoText; } }
}
