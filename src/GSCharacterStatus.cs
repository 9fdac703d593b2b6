using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hero's promotional state (new, limited time) for a span of DB time. Whether the player has
/// seen a status is kept in PlayerPrefs under SubMenu_NewHeroes.s_STATUSPROPERTY plus the status
/// id.
/// </summary>
[System.Serializable]
public class GSCharacterStatus : GSStaticData<GSCharacterStatus>
{
    public string characterID;
    public HeroState characterState;
    public long startTS;
    public long endTS;

    public bool isActive
    {
        get
        {
            long now = DBTimeHelper.GetCurrentDBTimestamp();
            return now >= startTS && now < endTS;
        }
    }

    public static List<GSCharacterStatus> GetActiveStatusesForAllCharacters()
    {
        List<GSCharacterStatus> statuses = new List<GSCharacterStatus>();
        foreach (GSCharacterStatus status in GSStaticData<GSCharacterStatus>.data.Values)
        {
            if (status.isActive)
            {
                statuses.Add(status);
            }
        }
        return statuses;
    }

    /// <summary>
    /// The state of the hero's first active status; None when it has none.
    /// </summary>
    public static HeroState GetCharacterStateIfActive(string characterID)
    {
        foreach (GSCharacterStatus status in GSStaticData<GSCharacterStatus>.data.Values)
        {
            if (status.characterID == characterID && status.isActive)
            {
                return status.characterState;
            }
        }
        return HeroState.None;
    }

    public static bool HasPlayerSeenThisStatus(GSCharacterStatus status)
    {
        return PlayerPrefs.GetInt(SubMenu_NewHeroes.s_STATUSPROPERTY + status.id, 0) == 1;
    }

    public static void PlayerHasSeenStatus(GSCharacterStatus status)
    {
        PlayerPrefs.SetInt(SubMenu_NewHeroes.s_STATUSPROPERTY + status.id, 1);
    }
}
