/// <summary>
/// One battle of a challenge event (the ChallengeEvent of challengeEventID): its place in the event
/// and the item its first win gives.
/// </summary>
[System.Serializable]
public class GSChallengeEventBattle : GSStaticData<GSChallengeEventBattle>
{
    public string challengeEventID;
    public int battleID;
    public int battleIndex;
    public int rewardItemID;
}
