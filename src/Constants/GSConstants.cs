namespace Constants
{
    /// <summary>
    /// Constants shared with the game server's data.
    /// </summary>
    public static class GSConstants
    {
        /// <summary>
        /// Currency ids: Crown is the premium currency, Gold the coins.
        /// </summary>
        public enum CurrencyType
        {
            Crown = 1,
            Gold = 2
        }
    }
}
