/// <summary>
/// A die of a dice event: the item that is the die and the XP multiplier of the hero it rolls.
/// </summary>
[System.Serializable]
public class GSDiceEventItem : GSStaticData<GSDiceEventItem>
{
    public string diceEventID;
    public int itemID;
    public float xpMultiplier;
}
