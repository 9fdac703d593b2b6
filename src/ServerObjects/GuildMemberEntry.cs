namespace ServerObjects
{
    /// <summary>
    /// One guild member as the server sends it. rank is the server's rank number (see GuildRank).
    /// </summary>
    public class GuildMemberEntry
    {
        public int userID;
        public string username;
        public int level;
        public int exp;
        public int avatarClassID;
        /// <summary>
        /// Seconds since the member was last active.
        /// </summary>
        public long timeSinceActive;
        public int guildPointsDonated;
        public int lifetimePointsDonated;
        public int rank;
        public int eventScore;
    }
}
