/*
 * What ranking a hero up costs: tokens of the hero and coins, by rarity and current rank. A row
 * naming a characterID applies to that hero only and wins over the general row.
 */
using System.Collections.Generic;

[System.Serializable]
public class GSCharacterRankUp : GSStaticData<GSCharacterRankUp>
{
    public string characterID;
    public int rarity;
    public int rank;
    public int tokenQuantity;
    public int coinCost;

    public static GSCharacterRankUp GetRankUpCosts(Character character)
    {
        return GetRankUpCosts(character.id, character.rarity, character.rank);
    }

    /// <summary>
    /// Null when no row matches.
    /// </summary>
    public static GSCharacterRankUp GetRankUpCosts(string characterID, int rarity, int rank)
    {
        GSCharacterRankUp general = null;
        foreach (GSCharacterRankUp row in GSStaticData<GSCharacterRankUp>.data.Values)
        {
            if (row.rarity != rarity || row.rank != rank)
            {
                continue;
            }
            if (row.characterID == characterID)
            {
                return row;
            }
            if (string.IsNullOrEmpty(row.characterID) && general == null)
            {
                general = row;
            }
        }
        return general;
    }
}
