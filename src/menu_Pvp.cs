/*
 * The arena menu: the player's rank and the fight button that opens the versus screen.
 */
using UnityEngine.UI;

public class menu_Pvp : GameMenu
{
    public Button fightButton;

    /// <summary>
    /// Loads the player's arena standing and opponents from the server.
    /// </summary>
    public void Setup()
    {
        throw new System.NotImplementedException("menu_Pvp.Setup");
    }
}
