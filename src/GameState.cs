/// <summary>
/// Where the game is: starting up, in the village or in a battle.
/// </summary>
public enum GameState
{
    None,
    Village,
    Battle
}
