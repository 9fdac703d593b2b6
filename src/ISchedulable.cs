/// <summary>
/// An event placed on the calendar by a GSSchedule row. GSSchedule finds each implementing class
/// by the name of its EventType and builds it through the class's public static IDExists(string)
/// and FromStatic(string, GSSchedule).
/// </summary>
public interface ISchedulable
{
    GSSchedule schedule { get; set; }

    string Title { get; }
    string Desc { get; }
    string MainBackgroundImage { get; }
    string ActionButtonImage { get; }
    string InfoTooltipID { get; }
    string RulesTitleText { get; }
    string RulesTooltipHeaderText { get; }
    string RulesTooltipInfoText { get; }

    void MarkSeen();
    void BadgeClicked();
    bool BadgeVisible();
    void UpdateNotifications();
}
