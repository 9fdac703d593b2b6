/*
 * Fills a rewards menu for an ended leaderboard event. Setup keeps the event, localizes the
 * schedulable's title when it has one, then runs the same ranking routine for the personal and
 * guild panels before showing the menu. Each panel appears only for a ranked ranking and gets its
 * rank plus the reward matching the event, reward type and rank.
 */
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player's and the guild's final ranks of an ended leaderboard event with the rewards
/// those ranks earn (GSLeaderboardEventReward, types "personal" and "guild").
/// </summary>
public class Menu_LeaderboardEventRewards : GameMenu, IGameMenu
{
    [SerializeField] private Text m_Title;
    [SerializeField] private GameObject m_PersonalPanel;
    [SerializeField] private Text m_PersonalRankText;
    [SerializeField] private Transform m_PersonalRewardList;
    [SerializeField] private GameObject m_GuildPanel;
    [SerializeField] private Text m_GuildRankText;
    [SerializeField] private Transform m_GuildRewardList;

    private ISchedulable m_Event;
    private LeaderboardEvent m_LeaderboardEvent;

    /// <summary>
    /// A ranking that is null or not ranked hides its panel.
    /// </summary>
    public void Setup(ISchedulable schedulable, LeaderboardEvent leaderboardEvent, LeaderboardRanking personalRanking, LeaderboardRanking guildRanking)
    {
        m_Event = schedulable;
        m_LeaderboardEvent = leaderboardEvent;

        // A null or empty title leaves the title text as it was.
        if (m_Title != null && schedulable != null && !string.IsNullOrEmpty(schedulable.Title))
        {
            m_Title.text = LocUtil.Localize(schedulable.Title);
        }

        // With no leaderboard event, ranked panels still show their rank but skip the reward
        // lookup.
        string eventID = leaderboardEvent != null ? leaderboardEvent.id : null;
        SetupRanking(personalRanking, "personal", eventID, m_PersonalPanel, m_PersonalRankText, m_PersonalRewardList);
        SetupRanking(guildRanking, "guild", eventID, m_GuildPanel, m_GuildRankText, m_GuildRewardList);

        gameObject.SetActive(true);
    }

    private void SetupRanking(LeaderboardRanking ranking, string rewardType, string eventID, GameObject panel, Text rankText, Transform rewardList)
    {
        bool ranked = ranking != null && ranking.IsRanked;
        panel.SetActive(ranked);
        if (!ranked)
        {
            return;
        }

        rankText.text = ranking.Rank.ToString();
        // The lookup is keyed on event id, type string and rank; for example, guild rank 3 asks
        // for (eventID, "guild", 3). No matching row leaves the list unfilled.
        GSLeaderboardEventReward reward = eventID != null ? GSLeaderboardEventReward.ByEventIdTypeAndRank(eventID, rewardType, ranking.Rank) : null;
        if (reward != null)
        {
            listItem_HorizontalReward.CreateRewardItems(DB.ItemDB.GetItem(reward.itemID), 1, rewardList);
        }
    }

    public void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
            VillageManager.Instance.SetTopVisible(false);
        }
    }
}
