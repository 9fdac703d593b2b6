namespace DB
{
    /// <summary>
    /// Reset periods (the ResetTime table), by integer ID.
    /// </summary>
    public static class ResetTimeDB
    {
        [System.Serializable]
        public class ResetTime : GSStaticData<ResetTime>
        {
            /// <summary>Length of the period in seconds.</summary>
            public int sec;
        }

        /// <summary>
        /// Null for an unknown ID.
        /// </summary>
        public static ResetTime GetResetTime(int ID)
        {
            return GSStaticData<ResetTime>.IDExists(ID.ToString()) ? GSStaticData<ResetTime>.ByID(ID.ToString()) : null;
        }

        /// <summary>
        /// Holds no cache of its own.
        /// </summary>
        public static void Reset()
        {
        }
    }
}
