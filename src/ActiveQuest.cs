/// <summary>
/// One of the player's daily goals or achievements: its progress (1 = complete), when it expires and
/// the crafting ID of its reward (CraftingResult rows give its items).
/// </summary>
public class ActiveQuest
{
    public int questID;
    public float progress;
    public long expireTs;
    public int rewardCraftingID;
}
