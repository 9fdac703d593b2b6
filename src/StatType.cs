/// <summary>
/// A character stat, or (for an effect's statSource) where its amount comes from. ToString builds
/// property keys such as "speed buff min".
/// </summary>
public enum StatType
{
    none,
    level,
    power,
    defensePower,
    maxHp,
    attackPower,
    attackPowerUnbuffed,
    damage,
    willPower,
    willPowerUnbuffed,
    skillPower,
    skillPowerUnbuffed,
    speed,
    defense,
    defenseUnbuffed,
    defenseRating,
    crit,
    critDamage,
    hp,
    shield,
    raceBonus,
    raceDefense,
    affinityBonus,
    affinityDefense,
    flatValue,
    result,
    fractionValue,
}
