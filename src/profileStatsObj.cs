/// <summary>
/// The player's profile statistics from the login reply.
/// </summary>
public class profileStatsObj
{
    public int battlesWon;
    public int pvpWins;
    public int heroesCollected;
}
