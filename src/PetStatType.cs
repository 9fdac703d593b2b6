/// <summary>
/// The stat a pet's stat slot raises.
/// </summary>
public enum PetStatType
{
    Attack,
    Crit,
    CritDamage,
    Defense,
    Health,
    Skill,
    Speed,
    None,
}
