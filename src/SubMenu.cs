/// <summary>
/// A menu shown inside another menu. It sets up the top bar when it opens.
/// </summary>
public class SubMenu : GameMenu, IGameMenu
{
    public virtual void ChangeTopConfig()
    {
    }
}
