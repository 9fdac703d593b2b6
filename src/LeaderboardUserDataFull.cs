/// <summary>
/// One entry of the season (world) leaderboard, as the server sends it.
/// </summary>
[System.Serializable]
public class LeaderboardUserDataFull
{
    public BrawlUser user;
}
