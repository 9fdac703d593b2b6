namespace DB
{
    /// <summary>
    /// Pets. The data lives in the GSStaticData tables; this class keeps no cache of its own, so
    /// Reset has nothing to clear.
    /// </summary>
    public static class PetDB
    {
        public static void Reset()
        {
        }
    }
}
