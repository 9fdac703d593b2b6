/// <summary>
/// Silences every skill of its unit but the basic attack for its duration
/// (BattleCharacter.newTurnStarting sets the skills' silence time from it).
/// </summary>
public class SilenceEffect : Effect
{
}
