/// <summary>
/// Event menu of an arena challenge (ArenaChallengeEvent), opened from its HUD badge.
/// </summary>
public class Menu_EventArenaChallenge : EventMenu<ArenaChallengeEvent>
{
}
