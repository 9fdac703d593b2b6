namespace DB
{
    /// <summary>
    /// Hero classes. The data lives in the GSStaticData tables; this class keeps no cache of its own, so
    /// Reset has nothing to clear.
    /// </summary>
    public static class ClassDB
    {
        public static void init()
        {
        }

        public static void Reset()
        {
        }
    }
}
