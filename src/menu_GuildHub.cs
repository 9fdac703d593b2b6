/// <summary>
/// The guild hub: create a guild, search for one, or edit the player's own. The titan picked in
/// menu_GuildGods comes back through LoadTitan.
/// </summary>
public class menu_GuildHub : GameMenu, IGameMenu
{
    public enum GuildHubType
    {
        Create,
        Search,
        Edit
    }

    private GuildHubType m_HubType;

    private int m_SelectedTitanID;

    public GuildHubType HubType
    {
        get { return m_HubType; }
    }

    /// <summary>
    /// The titan chosen for the guild being created or edited.
    /// </summary>
    public int SelectedTitanID
    {
        get { return m_SelectedTitanID; }
    }

    public void Setup(GuildHubType type)
    {
        m_HubType = type;
        m_SelectedTitanID = 0;
        if (type == GuildHubType.Edit && BlitzHelper.currentUser.guild != null && BlitzHelper.currentUser.guild.guildInfo != null)
        {
            m_SelectedTitanID = BlitzHelper.currentUser.guild.guildInfo.guildTitanID;
        }
    }

    public void LoadTitan(int titanID)
    {
        m_SelectedTitanID = titanID;
    }

    public void ChangeTopConfig()
    {
    }
}
