/// <summary>
/// A scheduled shared reward event: a reward the whole guild earns together.
/// </summary>
[System.Serializable]
public class SharedRewardEvent : GSEventSchedulable<SharedRewardEvent>
{
}
