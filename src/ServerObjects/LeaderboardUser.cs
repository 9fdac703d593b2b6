namespace ServerObjects
{
    /// <summary>
    /// One player row of an event leaderboard.
    /// </summary>
    [System.Serializable]
    public class LeaderboardUser
    {
        public int index;
        public int userID;
        public string username;
        public int avatarID;
        public int level;
        public string guildName;
        public int guildFlagID;
        public int points;
        public int rank;
        public int rankDelta;
    }
}
