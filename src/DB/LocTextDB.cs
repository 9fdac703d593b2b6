namespace DB
{
    /// <summary>
    /// Localised texts. The data lives in the GSStaticData tables; this class keeps no cache of its own, so
    /// Reset has nothing to clear.
    /// </summary>
    public static class LocTextDB
    {
        public static void Reset()
        {
        }
    }
}
