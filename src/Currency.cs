/// <summary>
/// Currency types as numbered in the game data: 1 is crowns, 2 is coins (gold).
/// </summary>
public enum Currency
{
    Crown = 1,
    Gold = 2,
}
