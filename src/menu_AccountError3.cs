/// <summary>
/// Account error screen shown by the login scene.
/// </summary>
public class menu_AccountError3 : GameMenu
{
}
