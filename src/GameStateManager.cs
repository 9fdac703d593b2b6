/// <summary>
/// Holds the current GameState.
/// </summary>
public static class GameStateManager
{
    /// <summary>
    /// Starts as None and is shared by every caller until SetGameState replaces it.
    /// </summary>
    private static GameState s_GameState = GameState.None;

    public static GameState GetGameState()
    {
        return s_GameState;
    }

    public static void SetGameState(GameState state)
    {
        s_GameState = state;
    }

    /// <summary>
    /// Puts the state back to its starting value, None.
    /// </summary>
    public static void Reset()
    {
        s_GameState = GameState.None;
    }
}
