using System.Collections.Generic;

/// <summary>
/// A scheduled dice event: while it runs, dice items in the hero picker roll random heroes. The
/// event's dice are the GSDiceEventItem rows that name it. Its badge opens its event menu.
/// </summary>
[System.Serializable]
public class DiceEvent : GSEventSchedulable<DiceEvent>
{
    public static DiceEvent currentEvent
    {
        get { return GSSchedule.GetPhase<DiceEvent>(ScheduleState.MainPhase); }
    }

    public List<GSDiceEventItem> items
    {
        get
        {
            List<GSDiceEventItem> dice = new List<GSDiceEventItem>();
            foreach (GSDiceEventItem item in GSStaticData<GSDiceEventItem>.data.Values)
            {
                if (item.diceEventID == id)
                {
                    dice.Add(item);
                }
            }
            return dice;
        }
    }
}
