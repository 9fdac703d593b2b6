namespace DB
{
    /// <summary>
    /// New-user keys. The data lives in the GSStaticData tables; this class keeps no cache of its own, so
    /// Reset has nothing to clear.
    /// </summary>
    public static class NewUserKeyDB
    {
        public static void Reset()
        {
        }
    }
}
