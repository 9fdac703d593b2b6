/// <summary>
/// A scheduled progression event; the player's progress in it comes with the user data.
/// </summary>
public class ProgressionEvent : GSProgressionEvent, ISchedulable
{
    public GSSchedule schedule { get; set; }

    public static ProgressionEvent FromStatic(string id, GSSchedule schedule)
    {
        // A JSON round trip keeps the static row untouched when the schedule is set.
        string json = Newtonsoft.Json.JsonConvert.SerializeObject(GSStaticData<GSProgressionEvent>.ByID(id));
        ProgressionEvent progressionEvent = Newtonsoft.Json.JsonConvert.DeserializeObject<ProgressionEvent>(json);
        progressionEvent.schedule = schedule;
        return progressionEvent;
    }

    /// <summary>
    /// The current user's progress in this event; null when there is none yet.
    /// </summary>
    public ProgressionEventProgress GetProgress()
    {
        ProgressionEventProgress progress = null;
        if (BlitzHelper.currentUser.progressionEventProgress != null)
        {
            BlitzHelper.currentUser.progressionEventProgress.TryGetValue(id, out progress);
        }
        return progress;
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
