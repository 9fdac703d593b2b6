/// <summary>
/// Event menu of an experience event (ExpEvent), opened from its HUD badge.
/// </summary>
public class Menu_EventXP : EventMenu<ExpEvent>
{
}
