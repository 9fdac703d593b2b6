using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bubble that lists the guild ranks, highest first.
/// </summary>
public class GuildRankInfo : MonoBehaviour
{
    private static readonly GuildRank[] s_Ranks =
    {
        GuildRank.GuildLeader,
        GuildRank.ViceLeader,
        GuildRank.Officer,
        GuildRank.KeyMaster,
        GuildRank.Reaper,
        GuildRank.Scaleguard,
        GuildRank.Mercenary,
        GuildRank.Lancer,
        GuildRank.Scholar,
        GuildRank.Goblin
    };

    /// <summary>
    /// One text per rank, in the order of s_Ranks.
    /// </summary>
    public Text[] rankTexts;

    public void Initialize()
    {
        for (int i = 0; i < rankTexts.Length && i < s_Ranks.Length; i++)
        {
            if (rankTexts[i] != null)
            {
                rankTexts[i].text = menu_Guild.GetRankStringForRank(s_Ranks[i]);
            }
        }
    }
}
