/// <summary>
/// The hero the shop offers today.
/// </summary>
public class DailyShopHero
{
    public int classID;
    public long resetTS;
}
