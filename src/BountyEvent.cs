/// <summary>
/// A scheduled bounty event: bonus points for beating the named enemies.
/// </summary>
[System.Serializable]
public class BountyEvent : GSEventSchedulable<BountyEvent>
{
}
