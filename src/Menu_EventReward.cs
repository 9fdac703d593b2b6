/// <summary>
/// Event menu of a reward event (RewardEvent), opened from its HUD badge.
/// </summary>
public class Menu_EventReward : EventMenu<RewardEvent>
{
}
