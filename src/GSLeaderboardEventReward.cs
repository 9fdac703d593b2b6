/*
 * Looks up reward rows for leaderboard events from the shared static data table. The grouped
 * lookup keeps a static cache of one reward type's rows, keyed by event ID, and rebuilds it
 * whenever a different type is asked for. The rank lookup and the per-event enumerator scan the
 * table directly on each call. OnClearStaticCache empties the cache and the remembered type, so
 * the next grouped lookup builds it again.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GSLeaderboardEventReward : GSStaticData<GSLeaderboardEventReward>
{
    public string  leaderboardEventID = null;
    public string  type = null;
    public int startRank;
    public int endRank;
    public int     itemID;
  
    /// <summary>
    /// Holds rows of only the one reward type in s_CachedRewardType, so calls that alternate
    /// between two types rebuild it on every call.
    /// </summary>
    static Dictionary<string,List<GSLeaderboardEventReward>> s_ByEventIdAndType  = new Dictionary<string, List<GSLeaderboardEventReward>>();
    static string s_CachedRewardType = null;

    public static List<GSLeaderboardEventReward> ByEventIdAndType(string eventId, string rewardType) {

        if (data != null) { 
            // The cache is rebuilt when it is empty or when the type differs from the cached one.
            // An empty result, such as a type with no rows, is rebuilt on every call.
            if (s_ByEventIdAndType.Count <= 0 || !string.Equals(s_CachedRewardType, rewardType)) {
                s_ByEventIdAndType.Clear();
                s_CachedRewardType = rewardType;

                foreach (var eventReward in data.Values)
                {
                    // Rows of other types are left out, so each list holds a single reward type.
                    if (!string.Equals(rewardType, eventReward.type)) continue;

                    if (s_ByEventIdAndType.ContainsKey(eventReward.leaderboardEventID))
                    {
                        s_ByEventIdAndType[eventReward.leaderboardEventID].Add(eventReward);
                    }
                    else
                    {
                        s_ByEventIdAndType.Add(eventReward.leaderboardEventID, new List<GSLeaderboardEventReward>());
                        s_ByEventIdAndType[eventReward.leaderboardEventID].Add(eventReward);
                    }
                }
            }
            // An event with no rows of the cached type is logged as an error and gives null, the
            // same as when no data is loaded.
            if (s_ByEventIdAndType.ContainsKey(eventId))
            {
                return s_ByEventIdAndType[eventId];
            }
            else
            {
                Debug.LogError("event ID " + eventId + " was not found!");
            }
        }
        return null;
    }
    
    public static GSLeaderboardEventReward ByEventIdTypeAndRank(string eventID, string rewardType, int rank)
    {
        // Ranks are inclusive at both ends: with startRank 1 and endRank 10, ranks 1 through 10
        // match. If ranges overlap, the first row in table order wins.
        foreach (var eventReward in data.Values)
        {
            if (eventReward.leaderboardEventID == eventID && eventReward.type == rewardType && eventReward.startRank <= rank && eventReward.endRank >= rank) { 
                return eventReward; 
            }
        }
        return null;
    }

    /// <summary>
    /// Lazy iterator over every reward type for the event. It yields nothing when no data is loaded
    /// or the ID is null or empty.
    /// </summary>
    public static IEnumerable<GSLeaderboardEventReward> ByEventId(string eventID)
    {
        if (GSStaticData<GSLeaderboardEventReward>.data == null) { yield break;}
        if (string.IsNullOrEmpty(eventID)) { yield break; }

        foreach (var eventReward in GSStaticData<GSLeaderboardEventReward>.data.Values)
        {
            if (eventReward.leaderboardEventID == eventID)
            {
                yield return eventReward;
            }
        }
    }

    protected override void OnClearStaticCache()
    {
        base.OnClearStaticCache();
        s_ByEventIdAndType.Clear();
        s_CachedRewardType = null;
    }
}
