using System.Collections.Generic;

/// <summary>
/// The player's progress in a progression event: points per goal.
/// </summary>
public class ProgressionEventProgress
{
    public string eventID;
    public Dictionary<string, int> goals;
    /// <summary>
    /// The actions left today that still give rewards.
    /// </summary>
    public ActionCount DailyActions = new ActionCount();

    public class ActionCount
    {
        public int remaining;

        public bool HasActionsRemaining
        {
            get { return remaining > 0; }
        }
    }
}
