/// <summary>
/// Opens the event menu of a schedulable: the menu type that GSEventBundle names for its event type,
/// set up with the event. Before the pre phase and after the post phase there is nothing to show.
/// </summary>
public static class EventMenuOpener
{
    public static void Open<T>(T schedulable) where T : class, ISchedulable
    {
        VillageManager.MenuType menuType = MenuTypeOf(schedulable);
        if (menuType != VillageManager.MenuType.NONE)
        {
            // An event opened after it ended looks for its leaderboard rewards.
            VillageManager.Instance.OpenMenu<EventMenu<T>>(menuType, menu =>
            {
                menu.Setup(schedulable);
                menu.CheckForLeaderboardRewards();
            });
        }
    }

    /// <summary>
    /// NONE when the event is not in its pre, main or post phase, or its type has no menu.
    /// </summary>
    public static VillageManager.MenuType MenuTypeOf(ISchedulable schedulable)
    {
        ScheduleState state = schedulable.schedule.state;
        GSEventBundle bundle = GSStaticData<GSEventBundle>.ByID(schedulable.schedule.event_type.ToString());
        if (bundle == null || state == ScheduleState.Future || state == ScheduleState.Ended)
        {
            return VillageManager.MenuType.NONE;
        }
        return bundle.menuType;
    }
}
