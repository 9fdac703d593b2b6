/// <summary>
/// Drops every loaded static table, so that they are loaded again on the next start.
/// </summary>
public static class GSStaticDataManager
{
    public static void Reset()
    {
        GSStaticData.ClearAllTables();
    }
}
