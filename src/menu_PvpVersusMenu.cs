/*
 * The arena's versus screen, opened by the arena fight button; it holds the team selection.
 */
public class menu_PvpVersusMenu : GameMenu
{
    public SubMenu_PvpTeamSelect teamSelect;
}
