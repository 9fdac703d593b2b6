/// <summary>
/// Session state shared by the whole game: the signed-in user and start-up flags.
/// </summary>
public static class BlitzHelper
{
    /// <summary>
    /// The signed-in user; null before login.
    /// </summary>
    public static LocalUser currentUser;

    /// <summary>
    /// True once the start scene has run after login.
    /// </summary>
    public static bool startSceneRan;

    public static string internalVersion;
}
