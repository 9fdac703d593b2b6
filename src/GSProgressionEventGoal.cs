using System.Collections.Generic;

/// <summary>
/// One goal of a progression event. goalType is "personal" or "shared".
/// </summary>
[System.Serializable]
public class GSProgressionEventGoal : GSStaticData<GSProgressionEventGoal>
{
    public string progressionEventID;
    public string goalType;
    public int requiredCount;

    /// <summary>
    /// The goals of one progression event, in table order; an empty list when it has none.
    /// </summary>
    public static List<GSProgressionEventGoal> ByProgressionEventID(string progressionEventID)
    {
        List<GSProgressionEventGoal> result = new List<GSProgressionEventGoal>();
        if (data == null)
        {
            return result;
        }

        foreach (GSProgressionEventGoal goal in data.Values)
        {
            if (goal.progressionEventID == progressionEventID)
            {
                result.Add(goal);
            }
        }
        return result;
    }
}
