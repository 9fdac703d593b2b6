namespace ServerObjects
{
    /// <summary>
    /// The hero whose tokens currently give the guild a double donation reward.
    /// </summary>
    public class DonationBonus
    {
        /// <summary>
        /// The token item id of that hero.
        /// </summary>
        public int itemID;
    }
}
