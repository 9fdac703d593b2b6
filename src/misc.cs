/// <summary>
/// A scheduled event of no particular kind (GSSchedule.EventType.misc): a popup with its texts.
/// </summary>
[System.Serializable]
public class misc : GSEventSchedulable<misc>
{
}
