/// <summary>
/// Static data of a leaderboard event. The row id is the scheduleItemID of its GSSchedule.
/// </summary>
[System.Serializable]
public class GSLeaderboardEvent : GSEvent<GSLeaderboardEvent>
{
    public const int SECONDS_IN_ONE_DAY = 24 * 60 * 60;

    /// <summary>Sprite name of the points icon shown on leaderboard rows.</summary>
    public string pointsImage;
    /// <summary>Tooltip id for the points icon.</summary>
    public string pointsTooltip;
}
