/// <summary>
/// The on-screen debug log.
/// </summary>
public static class D
{
    /// <summary>
    /// The debug canvas in use; null until one is initialized.
    /// </summary>
    public static DebugCanvasManager dcm;

    public static void LogToScreen(string message)
    {
        if (dcm != null)
        {
            dcm.Log(message);
        }
    }
}
