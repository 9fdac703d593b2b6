/// <summary>
/// Static data of a card-pick (tiered gacha) event: the texts of its menu.
/// </summary>
[System.Serializable]
public class GSTieredGacha : GSStaticData<GSTieredGacha>
{
    public string event_id;
    public string title;
    public string desc;
    public string infoTooltipID;

    /// <summary>
    /// The first row of the event, or null.
    /// </summary>
    public static GSTieredGacha ByEventId(string eventID)
    {
        if (data == null)
        {
            return null;
        }

        foreach (GSTieredGacha row in data.Values)
        {
            if (row.event_id == eventID)
            {
                return row;
            }
        }
        return null;
    }
}
