/// <summary>
/// Who a skill may target.
/// </summary>
public enum SkillTargetType
{
    Enemies,
    Allies,
    Caster,
}
