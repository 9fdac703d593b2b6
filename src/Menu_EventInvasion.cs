/// <summary>
/// Event menu of an invasion event (InvasionEvent), opened from its HUD badge.
/// </summary>
public class Menu_EventInvasion : EventMenu<InvasionEvent>
{
}
