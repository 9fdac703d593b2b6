using System.Collections.Generic;
using ServerObjects;
using UnityEngine;

/// <summary>
/// The leaderboard inside an event menu: EventMenu hands it the linked LeaderboardEvent, and the
/// menu's leaderboard button lists that board's player and guild rows (listItem_EventLeaderboard)
/// from the server's rankings.
/// </summary>
public class EventLeaderboardLink : MonoBehaviour, IEventLink
{
    [SerializeField] private ScrollBox2 m_List;
    [SerializeField] private GameObject m_ItemPrefab;

    private ISchedulable m_LeaderboardEvent;

    public System.Type eventType
    {
        get { return typeof(LeaderboardEvent); }
    }

    public void SetupLinkObject(ISchedulable linkedEvent)
    {
        m_LeaderboardEvent = linkedEvent;
    }

    public void UpdateLinkObject()
    {
    }

    /// <summary>
    /// Players first, then guilds, in the order the server ranks them.
    /// </summary>
    public void ButtonShowLeaderboard()
    {
        string eventID = m_LeaderboardEvent.schedule.scheduleItemID;
        ServerManager.Instance.SendMSG_GetLeaderboardRanking(eventID, (response) =>
        {
            if (response != null && response.success)
            {
                List<EventRankedItemData> rows = new List<EventRankedItemData>();
                foreach (LeaderboardUser user in response.users)
                {
                    rows.Add(new EventRankedItemData { user = user, eventID = eventID });
                }
                foreach (LeaderboardGuild guild in response.guilds)
                {
                    rows.Add(new EventRankedItemData { guild = guild, eventID = eventID });
                }
                m_List.AddItems(rows, m_ItemPrefab, false);
            }
        });
    }
}
