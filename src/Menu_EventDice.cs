/// <summary>
/// Event menu of a dice event (DiceEvent), opened from its HUD badge.
/// </summary>
public class Menu_EventDice : EventMenu<DiceEvent>
{
}
