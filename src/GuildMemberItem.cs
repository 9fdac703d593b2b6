using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of menu_GuildMembers: a member's name, level, rank and donations, and their event points
/// when an event is shown. A tap selects the row (menu_GuildMembers.currentSelected) and reports
/// it to clickCallback with the row's position.
/// </summary>
public class GuildMemberItem : MonoBehaviour
{
    /// <summary>
    /// Set when a tap has just closed the member panel, so the release of that tap does not select
    /// a row.
    /// </summary>
    private static bool s_IgnoreNextMouseUp;

    public Action<Vector3, bool> clickCallback;

    public Text nameText;

    public Text rankText;

    public Text levelText;

    public Text donationText;

    public Text pointsText;

    private GuildMember m_Member;

    public static void IgnoreNextMouseUp(bool ignore)
    {
        s_IgnoreNextMouseUp = ignore;
    }

    /// <summary>
    /// Fills the row. The points text shows only when an event is given.
    /// </summary>
    public void Initialize(GuildMember member, GSLeaderboardEvent leaderboardEvent)
    {
        m_Member = member;

        if (nameText != null)
        {
            nameText.text = GameUtil.DecodeNonAsciiString(member.Username);
        }
        if (rankText != null)
        {
            rankText.text = menu_Guild.GetRankStringForRank(member.MemberRank);
        }
        if (levelText != null)
        {
            levelText.text = member.Level.ToString();
        }
        if (donationText != null)
        {
            donationText.text = GameUtil.FormatNumber(member.guildPointsDonated);
        }
        if (pointsText != null)
        {
            pointsText.gameObject.SetActive(leaderboardEvent != null);
            pointsText.text = GameUtil.FormatNumber(member.eventScore);
        }
    }

    public GuildMember GetMember()
    {
        return m_Member;
    }

    public int GetUserID()
    {
        return m_Member != null ? m_Member.PlayerID : 0;
    }

    public void UpdatePointsText(int points)
    {
        if (m_Member != null)
        {
            m_Member.eventScore = points;
        }
        if (pointsText != null)
        {
            pointsText.gameObject.SetActive(true);
            pointsText.text = GameUtil.FormatNumber(points);
        }
    }

    /// <summary>
    /// Release of a tap on the row.
    /// </summary>
    public void OnClicked()
    {
        if (s_IgnoreNextMouseUp)
        {
            s_IgnoreNextMouseUp = false;
            return;
        }

        menu_GuildMembers.currentSelected = this;
        if (clickCallback != null)
        {
            clickCallback(transform.position, true);
        }
    }
}
