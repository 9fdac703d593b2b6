using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel that opens over a guild member: profile, promote, demote and kick. Promote and demote
/// first open a rank selector; picking a rank there calls the menu's promote or demote action,
/// which reads the rank with GetSelectedRank.
/// </summary>
public class GuildMemberModify : MonoBehaviour
{
    private enum RankChange
    {
        None,
        Promote,
        Demote
    }

    public GameObject modifyGO;

    public RectTransform m_RectTransform;

    public Text m_Playername;

    public GameObject profileButton;

    public GameObject promoteButton;

    public GameObject demoteButton;

    public GameObject kickButton;

    public GameObject rankSelector;

    private Action m_OnProfile;

    private Action m_OnDemote;

    private Action m_OnKick;

    private Action m_OnPromote;

    private GuildMember m_Member;

    private GuildRank m_SelectedRank;

    private RankChange m_RankChange = RankChange.None;

    /// <summary>
    /// For a member of the player's guild: every action. Promote, demote and kick are hidden for
    /// the player themselves, promote for a leader and demote for a goblin.
    /// </summary>
    public void InitializeGuildMember(GuildMember member, Action onProfile, Action onDemote, Action onKick, Action onPromote)
    {
        m_Member = member;
        m_OnProfile = onProfile;
        m_OnDemote = onDemote;
        m_OnKick = onKick;
        m_OnPromote = onPromote;

        bool isSelf = member.PlayerID == BlitzHelper.currentUser.ID;
        promoteButton.SetActive(!isSelf && member.MemberRank != GuildRank.GuildLeader);
        demoteButton.SetActive(!isSelf && member.MemberRank != GuildRank.Goblin);
        kickButton.SetActive(!isSelf);
        CloseRankSelector();
    }

    /// <summary>
    /// For a player outside the guild: only the profile.
    /// </summary>
    public void InitializeNonMember(Action onProfile)
    {
        m_Member = null;
        m_OnProfile = onProfile;
        m_OnDemote = null;
        m_OnKick = null;
        m_OnPromote = null;

        promoteButton.SetActive(false);
        demoteButton.SetActive(false);
        kickButton.SetActive(false);
        CloseRankSelector();
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    public GuildRank GetSelectedRank()
    {
        return m_SelectedRank;
    }

    public void CloseRankSelector()
    {
        m_RankChange = RankChange.None;
        if (rankSelector != null)
        {
            rankSelector.SetActive(false);
        }
    }

    public void OnProfileClicked()
    {
        if (m_OnProfile != null)
        {
            m_OnProfile();
        }
    }

    public void OnKickClicked()
    {
        if (m_OnKick != null)
        {
            m_OnKick();
        }
    }

    /// <summary>
    /// Opens the rank selector with the next higher rank picked.
    /// </summary>
    public void OnPromoteClicked()
    {
        OpenRankSelector(RankChange.Promote, Guild.GetNextHigherRank(m_Member.MemberRank));
    }

    /// <summary>
    /// Opens the rank selector with the next lower rank picked.
    /// </summary>
    public void OnDemoteClicked()
    {
        OpenRankSelector(RankChange.Demote, Guild.GetNextLowerRank(m_Member.MemberRank));
    }

    /// <summary>
    /// A rank button of the selector (its server rank number): picks the rank and calls the
    /// promote or demote action that opened the selector.
    /// </summary>
    public void OnRankSelected(int rank)
    {
        m_SelectedRank = (GuildRank)rank;
        if (m_RankChange == RankChange.Promote && m_OnPromote != null)
        {
            m_OnPromote();
        }
        else if (m_RankChange == RankChange.Demote && m_OnDemote != null)
        {
            m_OnDemote();
        }
    }

    private void OpenRankSelector(RankChange change, GuildRank preselected)
    {
        if (m_Member == null)
        {
            return;
        }

        m_RankChange = change;
        m_SelectedRank = preselected;
        if (rankSelector != null)
        {
            rankSelector.SetActive(true);
        }
    }
}
