/*
 * A scheduled event that adds an item readout to the village top bar (VillageManager's
 * ReadoutOverride). ReadoutCategory selects which readout layout the top bar uses.
 */
public class ReadoutEvent
{
    public enum ReadoutCategory
    {
        defaulted
    }

    /// <summary>
    /// The item whose count the top bar shows.
    /// </summary>
    public int item_id;
}
