/// <summary>
/// Event menu of a readout event (ReadoutEvent), opened from its HUD badge.
/// </summary>
public class Menu_EventReadout : EventMenu<ReadoutEvent>
{
}
