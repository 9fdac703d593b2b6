using System;
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the guild screen's log: an activity entry, a join request or a chat message. Tapping
/// a row that names a player reports the player to clickCallback (position, player id, name, and
/// whether the row opened or closed).
/// </summary>
public class GuildActivityLogItem : MonoBehaviour
{
    public enum GuildLogItemType
    {
        Activity,
        Donation,
        JoinRequest,
        Chat
    }

    /// <summary>
    /// The row that was tapped last and is still open, so a second tap on it closes.
    /// </summary>
    private static GuildActivityLogItem s_Selected;

    public Action<Vector3, int, string, bool> clickCallback;

    public Text messageText;

    public Text messagePlayerNameText;

    public Text messagePlayerRankText;

    public GuildLogItemType Itemtype;

    private int m_UserID;

    private string m_Username;

    private string m_DonationTokenID;

    private int m_DonationCount;

    public void Initialize(GuildActivityLog log)
    {
        m_UserID = log.userID;
        m_Username = log.username;
        Itemtype = log.activityType == GuildActivityLog.TYPE_DONATION ? GuildLogItemType.Donation : GuildLogItemType.Activity;

        if (Itemtype == GuildLogItemType.Donation)
        {
            m_DonationTokenID = log.val1;
            int.TryParse(log.val2, out m_DonationCount);
            SetDonationText();
        }
        else
        {
            SetText(LocUtil.Localize("TXT_SCRIPTS_GuildActivityLog_Type" + log.activityType, m_Username, log.val1, log.val2));
        }
    }

    public void Initialize(JoinRequest request)
    {
        Itemtype = GuildLogItemType.JoinRequest;
        m_UserID = request.userID;
        m_Username = request.username;
        SetText(LocUtil.Localize("TXT_SCRIPTS_GuildActivityLog_JoinRequest", m_Username, request.level));
    }

    public void Initialize(GuildChatMessage message)
    {
        Itemtype = GuildLogItemType.Chat;
        m_UserID = message.userID;
        m_Username = message.username;

        if (messageText != null)
        {
            messageText.text = message.msg;
        }
        if (messagePlayerNameText != null)
        {
            messagePlayerNameText.text = GameUtil.DecodeNonAsciiString(m_Username);
        }
        if (messagePlayerRankText != null)
        {
            GuildMember member = BlitzHelper.currentUser.guild != null ? BlitzHelper.currentUser.guild.GetGuildMemberByID(m_UserID) : null;
            messagePlayerRankText.text = member != null ? menu_Guild.GetRankStringForRank(member.MemberRank) : string.Empty;
        }
    }

    public int GetUserID()
    {
        return m_UserID;
    }

    /// <summary>
    /// A donation log joins this row when both are donations of the same token by the same player.
    /// </summary>
    public bool IsDonationMatch(GuildActivityLog log)
    {
        return Itemtype == GuildLogItemType.Donation &&
               log.activityType == GuildActivityLog.TYPE_DONATION &&
               log.userID == m_UserID &&
               log.val1 == m_DonationTokenID;
    }

    /// <summary>
    /// Adds the log's token count to this row.
    /// </summary>
    public void CombineDonationLog(GuildActivityLog log)
    {
        int count = 0;
        int.TryParse(log.val2, out count);
        m_DonationCount += count;
        SetDonationText();
    }

    /// <summary>
    /// Tap handler of the row. Rows without a player do nothing.
    /// </summary>
    public void OnClicked()
    {
        if (clickCallback == null || m_UserID <= 0)
        {
            return;
        }

        bool open = s_Selected != this;
        s_Selected = open ? this : null;
        clickCallback(transform.position, m_UserID, m_Username, open);
    }

    private void SetDonationText()
    {
        string heroName = m_DonationTokenID;
        int tokenItemID = 0;
        if (int.TryParse(m_DonationTokenID, out tokenItemID))
        {
            GSCharacter character = GSCharacter.ByTokenID(tokenItemID);
            if (character != null)
            {
                heroName = character.localizedName;
            }
        }
        SetText(LocUtil.Localize("TXT_SCRIPTS_GuildActivityLog_Donation", m_Username, m_DonationCount, heroName));
    }

    private void SetText(string text)
    {
        if (messageText != null)
        {
            messageText.text = text;
        }
        if (messagePlayerNameText != null)
        {
            messagePlayerNameText.text = GameUtil.DecodeNonAsciiString(m_Username);
        }
    }
}
