/*
 * A scheduled news item built from a static news template. It picks the newest of the items
 * scheduled for the current date, and opens the news menu from its badge only while in the main
 * phase.
 */
using System.Linq;

public class News : GSNews, ISchedulable
{
    public GSSchedule schedule { get; set; }

    public static News latestNews
    {
        get
        {
            var schedules = GSSchedule.GetSchedulablesForCurrentDate<News>();
            if (schedules == null || schedules.Count == 0) { return null; }

            // Newest by schedule start time. If starts tie, the one found first wins.
            return schedules.OrderByDescending(x => x.schedule.start).First();
            
        }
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

    public static News FromStatic(string id, GSSchedule schedule)
    {
        GSNews template = GSStaticData<GSNews>.ByID(id);
        // The JSON round trip makes a new News object, so the schedule is set on the copy and not
        // on the shared template.
        string str = Newtonsoft.Json.JsonConvert.SerializeObject(template);
        News ctrl = Newtonsoft.Json.JsonConvert.DeserializeObject<News>(str);
        ctrl.schedule = schedule;
        return ctrl;
    }

    #endregion ISchedulable

    #region Badge

    public void BadgeClicked()
    {
        // Only the main phase opens the news menu and passes this item to its setup. The other
        // phases ignore the click.
        switch (schedule.state)
        {
            case ScheduleState.PrePhase:
                break;

            case ScheduleState.MainPhase:
                VillageManager.Instance.OpenMenu<menu_News>(VillageManager.MenuType.Menu_EventNews, aMenu => { aMenu.Setup(this);});
                break;

            case ScheduleState.PostPhase:
                break;
        }
    }

    public bool BadgeVisible()
    {
        // The badge is shown in every phase, unlike the leaderboard badge, which depends on the
        // schedule.
        return true;
    }

    public void UpdateNotifications() { }

    #endregion Badge

}
