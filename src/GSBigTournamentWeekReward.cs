using System.Collections.Generic;

/// <summary>
/// Reward of a season (big tournament) leaderboard for one rank range. Both rank bounds are
/// inclusive.
/// </summary>
[System.Serializable]
public class GSBigTournamentWeekReward : GSStaticData<GSBigTournamentWeekReward>
{
    public int seasonID;
    public int startRank;
    public int endRank;
    public int itemID;

    /// <summary>
    /// The reward rows of one season.
    /// </summary>
    public class SeasonRewards
    {
        public List<GSBigTournamentWeekReward> rewards = new List<GSBigTournamentWeekReward>();

        /// <summary>
        /// Item id of the first row whose rank range holds the rank, or 0 when none does.
        /// </summary>
        public int GetRewardIDForRank(int rank)
        {
            foreach (GSBigTournamentWeekReward reward in rewards)
            {
                if (reward.startRank <= rank && reward.endRank >= rank)
                {
                    return reward.itemID;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// The rows of the season, or null when the season has none.
    /// </summary>
    public static SeasonRewards GetRewardsForSeason(int seasonID)
    {
        if (data == null)
        {
            return null;
        }

        SeasonRewards result = null;
        foreach (GSBigTournamentWeekReward reward in data.Values)
        {
            if (reward.seasonID == seasonID)
            {
                if (result == null)
                {
                    result = new SeasonRewards();
                }
                result.rewards.Add(reward);
            }
        }
        return result;
    }
}
