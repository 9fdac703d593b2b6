namespace ServerObjects
{
    /// <summary>
    /// One player of the draft dungeon leaderboard.
    /// </summary>
    [System.Serializable]
    public class DungeonPlayer
    {
        public int userID;
        public string username;
        public int level;
        public int avatarClassID;
        public string guildname;
        public int guildFlag;
    }
}
