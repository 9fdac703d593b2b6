/// <summary>
/// Kinds of device notification. GSNotifications casts array indexes to this enum, so the values run
/// 0, 1, 2... in this order.
/// </summary>
public enum GSNotificationType
{
    None,
    StaminaFull,
    Inactive01,
    Inactive02,
    Inactive03,
    LeaveAppWithKeys,
    LeaveAppWithUnclaimedGoals,
    DailyGoalExpireWarning,
    MysteriousLetter,
    QuestComplete,
    BrawlEnding
}
