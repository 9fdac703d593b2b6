/// <summary>
/// Keeps its unit from being revived (Revive and Deathless effects check it); it stays through
/// death.
/// </summary>
public class ReviveBlockEffect : Effect
{
}
