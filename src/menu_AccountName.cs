/*
 * Holds the account-name sub menu (subMenu_AccountName) in which the player creates or changes
 * their name.
 */
public class menu_AccountName : GameMenu
{
    public SubMenu m_SubMenu;
}
