using System.Collections.Generic;
using ServerObjects;
using UnityEngine;

/// <summary>
/// The season (world) leaderboard of the arena: the top players of a season, one
/// listItem_SeasonsLeaderboard row each. The state names which board ("brawl" or "world").
/// </summary>
public class menu_PvpLeaderboard : GameMenu, IGameMenu
{
    private const string WORLD_STATE = "world";

    [SerializeField] private GameObject m_LeaderboardItemPrefab;
    [SerializeField] private RectTransform m_LeaderboardItemParent;
    [SerializeField] private int m_MaxLeaderboardItems = 50;

    private string m_State;
    private int m_SeasonID;

    /// <summary>
    /// Shows the given response's rows; without one, asks the server for the season's world
    /// rankings.
    /// </summary>
    public void Setup(ServerObj_Response response, string state, int seasonID)
    {
        m_State = state;
        m_SeasonID = seasonID;

        if (response != null)
        {
            OnLeaderboardReceived(response);
        }
        else if (m_State == WORLD_STATE)
        {
            ServerManager.Instance.SendMSG_getBigBrawlRankings(m_SeasonID, 0, m_MaxLeaderboardItems, OnLeaderboardReceived, true);
        }
        else
        {
            // The brawl board: the players of the player's current brawl.
            BrawlManager.Instance.GetBrawl(brawl =>
            {
                if (brawl != null && brawl.users != null)
                {
                    ShowRows(brawl.users);
                }
            });
        }

        gameObject.SetActive(true);
    }

    private void OnLeaderboardReceived(ServerObj_Response response)
    {
        if (response == null || !response.success || response.leaderboardUsers == null)
        {
            return;
        }

        ShowRows(response.leaderboardUsers.ConvertAll(entry => entry.user));
    }

    /// <summary>
    /// One row a user, by rank, at most m_MaxLeaderboardItems.
    /// </summary>
    private void ShowRows(List<BrawlUser> users)
    {
        foreach (Transform child in m_LeaderboardItemParent)
        {
            Destroy(child.gameObject);
        }

        users.Sort((BrawlUser x, BrawlUser y) => x.rank.CompareTo(y.rank));
        for (int i = 0; i < users.Count && i < m_MaxLeaderboardItems; i++)
        {
            GameObject obj = Instantiate(m_LeaderboardItemPrefab);
            obj.transform.SetParent(m_LeaderboardItemParent, false);
            SeasonRankedItemData data = new SeasonRankedItemData();
            data.user = users[i];
            obj.GetComponent<listItem_SeasonsLeaderboard>().Setup(data);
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
