using System.Collections.Generic;
using ServerObjects;
using UnityEngine;

/// <summary>
/// The weekly draft dungeon leaderboard; its rows are ListItem_DDLeaderboardPanel, and the one
/// last tapped is currentSelected.
/// </summary>
public class subMenu_DraftDungeonLeaderBoard : SubMenu
{
    [SerializeField] private ScrollBox2 m_List;
    [SerializeField] private GameObject m_ItemPrefab;

    public ListItem_DDLeaderboardPanel currentSelected { get; set; }

    /// <summary>
    /// Shows the board and asks the server for the week's players, their battles won and ranks.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);
        ServerManager.Instance.SendMSG_getDraftDungeonLeaderboard(OnLeaderboardReceived);
    }

    /// <summary>
    /// A ranked row earns the weekly reward of its rank, where there is one.
    /// </summary>
    private void OnLeaderboardReceived(ServerObj_Response response)
    {
        if (response != null && response.success)
        {
            List<DraftDungeonPlayerRanking> rows = new List<DraftDungeonPlayerRanking>();
            foreach (LeaderboardUser user in response.users)
            {
                string rewardID = user.rank.ToString();
                rows.Add(new DraftDungeonPlayerRanking
                {
                    user = new DungeonPlayer { userID = user.userID, username = user.username, level = user.level, avatarClassID = user.avatarID, guildname = user.guildName, guildFlag = user.guildFlagID },
                    rank = new DraftDungeonManager.RankList { m_Rank = user.rank, m_Score = user.points, m_Reward = GSStaticData<GSDraftDungeonWeeklyReward>.IDExists(rewardID) ? GSStaticData<GSDraftDungeonWeeklyReward>.ByID(rewardID) : null },
                    DDBRef = this,
                });
            }
            m_List.AddItems(rows, m_ItemPrefab, false);
        }
    }
}
