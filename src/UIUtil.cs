using System.Globalization;

/// <summary>
/// Text helpers for the UI.
/// </summary>
public static class UIUtil
{
    /// <summary>
    /// A byte count in megabytes with one decimal: 1572864 gives "1.5".
    /// </summary>
    public static string BytesToString(long bytes)
    {
        return (bytes / (1024.0 * 1024.0)).ToString("0.0", CultureInfo.InvariantCulture);
    }
}
