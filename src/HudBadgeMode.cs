/// <summary>
/// Values of GSSchedule.showsHudBadge.
/// </summary>
public enum HudBadgeMode
{
    Disabled = 0,
    Enabled = 1,
}
