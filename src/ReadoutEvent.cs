/*
 * A scheduled event that adds an item readout to the village top bar (VillageManager's
 * ReadoutOverride). ReadoutCategory selects which readout layout the top bar uses. Its badge
 * opens its event menu.
 */
public class ReadoutEvent : GSEventSchedulable<ReadoutEvent>
{
    public enum ReadoutCategory
    {
        defaulted
    }

    /// <summary>
    /// The item whose count the top bar shows.
    /// </summary>
    public int item_id;
    public ReadoutCategory category;
}
