/// <summary>
/// Locks its unit's skills for its duration (BattleCharacter.newTurnStarting): the skill whose
/// skillID the row's property names, or every skill but the basic attack when it names none.
/// </summary>
public class SkillLockoutEffect : Effect
{
    public override bool LocksSkill(Skill skill)
    {
        return skill != null && skill.skillIndex != 0 && (Core.Str.IsEmpty(property) || property == skill.skillID);
    }
}
