using UnityEngine;

/// <summary>
/// The account's saved settings, kept in PlayerPrefs. Each game mode other than Release keeps its own
/// keys (prefixed with the mode's name), so a development build does not share the released game's
/// account.
/// </summary>
public static class BlitzPlayerPrefs
{
    public enum GameMode
    {
        Dev,
        Release,
        Stable,
        RC
    }

    private static GameMode s_GameMode = GameMode.Release;
    private static string s_Prefix = string.Empty;

    public static void setupGameMode(GameMode mode)
    {
        s_GameMode = mode;
        s_Prefix = mode == GameMode.Release ? string.Empty : mode.ToString() + "_";
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(s_Prefix + key);
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(s_Prefix + key, defaultValue);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(s_Prefix + key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(s_Prefix + key, value);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(s_Prefix + key, value);
    }
}
