/// <summary>
/// Makes the target use its last skill again: SkillManager hangs the target's reuse controller on
/// the action (SpecialMoveStarter.CreateReuseLastSkillController). The effect itself stays off the
/// target.
/// </summary>
public class ReuseLastSkillEffect : Effect
{
    public override bool hasNoDirectEffect => true;
}
