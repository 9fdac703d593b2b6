/// <summary>
/// Event menu of an event of no particular kind (misc), opened from its HUD badge.
/// </summary>
public class Menu_EventMisc : EventMenu<misc>
{
}
