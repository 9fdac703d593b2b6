namespace ServerObjects
{
    /// <summary>
    /// A gift a guild member received. giftId names its GSGuildGifts row (name_id).
    /// </summary>
    public class GuildGift
    {
        /// <summary>
        /// This gift's own id.
        /// </summary>
        public int id;
        public string giftId;
        public int giverID;
        public string giverName;
    }
}
