/// <summary>
/// The tournament event screen.
/// </summary>
public class menu_EventTournament : GameMenu, IGameMenu
{
    /// <summary>
    /// Rebuilds the screen from the current event state (menu_Guild calls it after the guild
    /// changes).
    /// </summary>
    public void ReSetup()
    {
        throw new System.NotImplementedException();
    }

    public void ChangeTopConfig()
    {
    }
}
