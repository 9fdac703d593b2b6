/// <summary>
/// A scheduled arena challenge: bonus points for arena fights under the event rules.
/// </summary>
[System.Serializable]
public class ArenaChallengeEvent : GSEventSchedulable<ArenaChallengeEvent>
{
}
