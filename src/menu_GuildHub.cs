using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The guild hub: create a guild, search for one, or edit the player's own. The titan picked in
/// menu_GuildGods comes back through LoadTitan; in Edit mode Save makes it the guild's titan. Search
/// finds a guild by its id and opens its details, where the player may join.
/// </summary>
public class menu_GuildHub : GameMenu, IGameMenu
{
    public enum GuildHubType
    {
        Create,
        Search,
        Edit
    }

    public Text titanNameText;

    public InputField searchInput;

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
        LoadTitan(m_SelectedTitanID);
    }

    public void LoadTitan(int titanID)
    {
        m_SelectedTitanID = titanID;
        GSCharacter titan = GSCharacter.ByClassID(titanID);
        titanNameText.text = titan != null ? titan.localizedDisplayName.ToUpper() : string.Empty;
    }

    /// <summary>
    /// Titan button: the titan list, to choose (Create) or to unlock and switch (Edit).
    /// </summary>
    public void TitanClick()
    {
        VillageManager.Instance.OpenMenu<menu_GuildGods>(VillageManager.MenuType.Menu_GuildGods, (menu_GuildGods menu) =>
        {
            menu.Setup(m_HubType == GuildHubType.Create, m_SelectedTitanID);
        });
    }

    /// <summary>
    /// Save button in Edit mode: the chosen titan becomes the guild's, and the guild screen shows it.
    /// </summary>
    public void SaveClick()
    {
        Guild guild = BlitzHelper.currentUser.guild;
        if (m_HubType != GuildHubType.Edit || guild == null)
        {
            return;
        }

        bool titanChanged = guild.guildInfo.guildTitanID != m_SelectedTitanID;
        Singleton<LoadingManager>.Instance.EnableInputBlocker();
        Singleton<GuildManager>.Instance.EditGuild(m_SelectedTitanID, (ServerObj_Response resp) =>
        {
            Singleton<LoadingManager>.Instance.DisableInputBlocker();
            if (!resp.success || resp.guildInfo == null)
            {
                Debug.LogError("Could not edit the guild: " + resp.error);
                return;
            }

            guild.PopulateFromGuildInfo(resp.guildInfo);
            if (VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Guild))
            {
                VillageManager.Instance.GetMenu<menu_Guild>(VillageManager.MenuType.Menu_Guild).RefreshGuildInfo(titanChanged);
            }
            CloseMenu();
        });
    }

    /// <summary>
    /// Search button: the guild whose id is typed, with its members, in its detail screen.
    /// </summary>
    public void SearchClick()
    {
        int guildID;
        if (!int.TryParse(searchInput.text, out guildID))
        {
            return;
        }

        Singleton<GuildManager>.Instance.GetGuildInfo(guildID, true, (ServerObj_Response resp) =>
        {
            if (!resp.success || resp.guildInfo == null)
            {
                Debug.Log("No guild with id " + guildID);
                return;
            }

            Guild guild = new Guild();
            guild.PopulateFromGuildInfo(resp.guildInfo);
            guild.SetMembers(resp.guildMembers);
            VillageManager.Instance.OpenMenu<menu_GuildMembers>(VillageManager.MenuType.Menu_GuildMembers, (menu_GuildMembers menu) =>
            {
                menu.Setup(guild);
            });
        });
    }

    public void ChangeTopConfig()
    {
    }
}
