namespace ServerObjects
{
    /// <summary>
    /// One guild row of an event leaderboard.
    /// </summary>
    [System.Serializable]
    public class LeaderboardGuild
    {
        public int index;
        public int guildID;
        public string name;
        public int flag;
        public int level;
        public int points;
        public int rank;
        public int rankDelta;
    }
}
