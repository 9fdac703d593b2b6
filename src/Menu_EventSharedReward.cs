/// <summary>
/// Event menu of a shared reward event (SharedRewardEvent), opened from its HUD badge.
/// </summary>
public class Menu_EventSharedReward : EventMenu<SharedRewardEvent>
{
}
