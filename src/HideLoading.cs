/// <summary>
/// A switch that keeps the loading screens hidden (for capturing the game without them).
/// </summary>
public static class HideLoading
{
    private static bool s_LoadingHidden;

    public static bool LoadingHidden()
    {
        return s_LoadingHidden;
    }
}
