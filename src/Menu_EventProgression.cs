/// <summary>
/// Event menu of a progression event (ProgressionEvent), opened from its HUD badge.
/// </summary>
public class Menu_EventProgression : EventMenu<ProgressionEvent>
{
}
