using I2.Loc;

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
    private static string s_Language = "EN";

    /// <summary>
    /// The language code chosen at start (the custom settings scene; "EN" again after a restart).
    /// A change of it becomes I2's current language, in which the texts are read.
    /// </summary>
    public static string language
    {
        get { return s_Language; }
        set
        {
            if (value != s_Language)
            {
                s_Language = value;
                LocalizationManager.CurrentLanguageCode = value;
            }
        }
    }

    public static bool loadCustomSettingsScene;
}
