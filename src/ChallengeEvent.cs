/// <summary>
/// A scheduled challenge event: a path of battles (the GSChallengeEventBattle rows that name it),
/// each checkpoint giving a reward.
/// </summary>
[System.Serializable]
public class ChallengeEvent : GSEventSchedulable<ChallengeEvent>
{
}
