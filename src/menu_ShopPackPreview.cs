/// <summary>
/// Shows the contents of a store pack before it is bought.
/// </summary>
public class menu_ShopPackPreview : GameMenu
{
}
