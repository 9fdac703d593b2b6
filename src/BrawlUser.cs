/// <summary>
/// One player of a brawl or season leaderboard, as the server sends it.
/// </summary>
[System.Serializable]
public class BrawlUser
{
    public int rank;
    public int userID;
    public string username;
    public int avatarId;
    public int level;
    public string guildname;
    public int guildFlag;
    public int trophies;
}
