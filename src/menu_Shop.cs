/// <summary>
/// The shop menu: its open tab, whether it shows a back button, and whether it lists the game
/// server's store items.
/// </summary>
public class menu_Shop : GameMenu
{
    public enum StoreCategory
    {
        deals,
        currencies
    }

    private StoreCategory m_CurrentMenuState;
    private bool m_ShowBackButton;
    private bool m_IsGsStore;
    private LocalUser.UserResoureType m_HighlightedResource;

    public StoreCategory CurrentMenuState
    {
        get { return m_CurrentMenuState; }
    }

    /// <summary>
    /// Opens the tab; highlightedResource marks the currency the player ran short of.
    /// </summary>
    public void Setup(StoreCategory category, bool showBackButton, bool isGsStore, LocalUser.UserResoureType highlightedResource = LocalUser.UserResoureType.none)
    {
        m_CurrentMenuState = category;
        m_ShowBackButton = showBackButton;
        m_IsGsStore = isGsStore;
        m_HighlightedResource = highlightedResource;
    }
}
