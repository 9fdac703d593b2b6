/// <summary>
/// A scheduled reward event: a reward the player collects while it runs.
/// </summary>
[System.Serializable]
public class RewardEvent : GSEventSchedulable<RewardEvent>
{
}
