/// <summary>
/// A tournament's static row: the map it is fought on, the defenders' power bonus, and per hero
/// rarity the caps on rank, experience and level that tournament copies of heroes get.
/// </summary>
[System.Serializable]
public class GSTournamentEvent : GSEvent<GSTournamentEvent>
{
    public string mapID;
    public float powerMultiplier;
    /// <summary>Indexed by rarity number.</summary>
    public int[] rankForRarity;
    public int[] expForRarity;
    public int[] levelForRarity;

    public int GetRankForRarity(int rarity)
    {
        return CapForRarity(rankForRarity, rarity);
    }

    public int GetExpForRarity(int rarity)
    {
        return CapForRarity(expForRarity, rarity);
    }

    public int GetLevelForRarity(int rarity)
    {
        return CapForRarity(levelForRarity, rarity);
    }

    /// <summary>
    /// A rarity past the end of the table takes the last cap; an empty table caps nothing.
    /// </summary>
    private static int CapForRarity(int[] caps, int rarity)
    {
        if (caps == null || caps.Length == 0)
        {
            return int.MaxValue;
        }
        return caps[System.Math.Max(0, System.Math.Min(rarity, caps.Length - 1))];
    }
}
