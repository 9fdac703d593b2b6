/// <summary>
/// Development switches.
/// </summary>
public static class DevCheats
{
    /// <summary>
    /// Leaves the platform identity out of login and account creation.
    /// </summary>
    public static bool ignoreSocialLinks;
}
