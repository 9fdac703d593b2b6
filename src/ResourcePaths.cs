/// <summary>
/// Paths of prefabs loaded with Resources.Load.
/// </summary>
public static class ResourcePaths
{
    public const string LISTITEM_DAILYREWARDS_RESOURCES_PATH = "UI/Listitems/listItem_DailyRewards";
}
