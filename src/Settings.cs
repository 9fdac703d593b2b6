/// <summary>
/// Where the game's servers are, and the start-up options. The addresses come from the endpoints
/// request at start.
/// </summary>
public static class Settings
{
    public static string serverAddress;
    public static string assetBundleAddress;
    public static string jsonAddress;
    public static string enviroment;
    public static string language = "EN";
    public static bool loadCustomSettingsScene;
}
