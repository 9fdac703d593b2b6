namespace ServerObjects
{
    /// <summary>
    /// The player's (or guild's) standing on one leaderboard.
    /// </summary>
    [System.Serializable]
    public class LeaderboardRanking
    {
        public bool IsRanked;
        public bool Collected;
        public int Rank;
        public int Points;
    }
}
