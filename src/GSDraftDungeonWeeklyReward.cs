/// <summary>
/// Weekly draft dungeon leaderboard reward: coins, crowns and a reward item
/// (a crafting id that DB.CraftingDB flattens).
/// </summary>
[System.Serializable]
public class GSDraftDungeonWeeklyReward : GSStaticData<GSDraftDungeonWeeklyReward>
{
    public int coins;
    public int crowns;
    public int itemID;
}
