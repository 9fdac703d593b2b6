/// <summary>
/// Its unit acts before those without one (BattleCharacter.CompareTo sorts it first).
/// </summary>
public class GoFirstEffect : Effect
{
}
