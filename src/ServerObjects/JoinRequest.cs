namespace ServerObjects
{
    /// <summary>
    /// A player's pending request to join the guild.
    /// </summary>
    public class JoinRequest
    {
        public int userID;
        public string username;
        public int level;
        /// <summary>
        /// Seconds since the request was made.
        /// </summary>
        public long elapsedTime;
    }
}
