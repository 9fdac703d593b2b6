/// <summary>
/// Event menu of a bounty event (BountyEvent), opened from its HUD badge.
/// </summary>
public class Menu_EventBounty : EventMenu<BountyEvent>
{
}
