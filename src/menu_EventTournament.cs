/// <summary>
/// The tournament event screen: the event menu of a TournamentEvent, opened from its HUD badge.
/// </summary>
public class menu_EventTournament : EventMenu<TournamentEvent>
{
    /// <summary>
    /// Rebuilds the screen from the current event state (menu_Guild calls it after the guild
    /// changes).
    /// </summary>
    public void ReSetup()
    {
        Setup(m_Event);
    }
}
