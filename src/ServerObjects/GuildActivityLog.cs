namespace ServerObjects
{
    /// <summary>
    /// One entry of a guild's activity log. The meaning of val1 and val2 depends on activityType:
    /// for a donation (5) they are the token item id and the token count, for a titan level-up (8)
    /// the titan id and the new level.
    /// </summary>
    public class GuildActivityLog
    {
        public const int TYPE_DONATION = 5;
        public const int TYPE_TITAN_LEVEL_UP = 8;

        /// <summary>
        /// Rises with each new entry.
        /// </summary>
        public int id;
        public int userID;
        public string username;
        public int activityType;
        public string val1;
        public string val2;
        /// <summary>
        /// Seconds since the entry was made.
        /// </summary>
        public long elapsedTime;
    }
}
