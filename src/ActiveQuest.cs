/// <summary>
/// One of the player's daily goals or achievements: its progress (1 = complete) and when it expires.
/// </summary>
public class ActiveQuest
{
    public int questID;
    public float progress;
    public long expireTs;
}
