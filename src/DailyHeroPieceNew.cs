/// <summary>
/// One of today's hero piece offers.
/// </summary>
public class DailyHeroPieceNew
{
    public int classID;
    public int slot;
    public int bought;
}
