/// <summary>
/// Today's hero whose pieces are on offer.
/// </summary>
public class DailyHeroPiece
{
    public int classID;
    public long resetTS;
}
