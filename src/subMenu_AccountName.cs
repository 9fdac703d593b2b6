/*
 * Where the player enters a user name: CREATE for the first name, CHANGE for a later change.
 */
public class subMenu_AccountName : SubMenu
{
    public enum NameState
    {
        CREATE,
        CHANGE
    }

    private NameState m_State;

    public void SetState(NameState state)
    {
        m_State = state;
    }
}
