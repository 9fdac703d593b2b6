/// <summary>
/// Boss rank of a unit; bosses scale their hp by the matching GSProperties multiplier.
/// </summary>
public enum BossType
{
    NotBoss,
    MiniBoss,
    Boss,
    IntroBoss,
}
