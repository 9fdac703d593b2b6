/// <summary>
/// Event menu of a scheduled letter (Mail), opened from its HUD badge.
/// </summary>
public class Menu_EventMail : EventMenu<Mail>
{
}
