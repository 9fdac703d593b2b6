/// <summary>
/// A member's rank in a guild. The values are the server's rank numbers, so ranks compare by
/// seniority with &lt; and &gt;, (int)rank is what AdjustRank sends, and a rank above 800 may edit the
/// guild.
/// </summary>
public enum GuildRank
{
    Goblin = 100,
    Scholar = 500,
    Lancer = 510,
    Mercenary = 520,
    Scaleguard = 530,
    Reaper = 540,
    KeyMaster = 550,
    Officer = 800,
    ViceLeader = 900,
    GuildLeader = 1000
}
