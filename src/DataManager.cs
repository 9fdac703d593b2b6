/// <summary>
/// Event data sent with the login reply, which overrides the static event tables' defaults.
/// </summary>
public static class DataManager
{
    private static EventData s_EventData;

    public static EventData eventData
    {
        get { return s_EventData; }
    }

    public static void OverrideEventData(EventData eventData)
    {
        s_EventData = eventData;
    }
}
