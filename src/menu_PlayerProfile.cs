/*
 * Setup clears the three texts, then asks the server for one user's profile and fills them from
 * the first user in a successful reply; a failed or empty reply logs an error and leaves them
 * blank.
 */
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's profile: name, level and guild, as the server tells them for the player's id.
/// </summary>
public class menu_PlayerProfile : GameMenu
{
    [SerializeField] private Text m_Username;
    [SerializeField] private Text m_Level;
    [SerializeField] private Text m_GuildName;

    public void Setup(int userID)
    {
        // Cleared first so a reused screen shows no previous player's values while the reply is
        // pending.
        m_Username.text = string.Empty;
        m_Level.text = string.Empty;
        m_GuildName.text = string.Empty;
        ServerManager.Instance.SendMSG_getPlayerProfile(userID, (ServerObj_Response resp) =>
        {
            if (!resp.success || resp.users == null || resp.users.Count == 0)
            {
                Debug.LogError("Could not get the profile of player " + userID + ": " + resp.error);
                return;
            }
            LeaderboardUser user = resp.users[0];
            m_Username.text = user.username;
            m_Level.text = "Lv " + user.level;
            // A null or empty guild name shows the localized no-guild text instead.
            m_GuildName.text = string.IsNullOrEmpty(user.guildName) ? LocUtil.Localize("TXT_SCRIPTS_Generic_NoGuild") : user.guildName;
        });
    }
}
