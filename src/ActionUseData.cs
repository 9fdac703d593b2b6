/// <summary>
/// One chosen action: who acts, its primary target and the skill.
/// </summary>
public class ActionUseData
{
    public BattleCharacter battleCharacter;
    public BattleCharacter primaryTarget;
    public Skill skill;
    /// <summary>
    /// True when the action finishes a charged skill.
    /// </summary>
    public bool chargedSkill;

    public ActionUseData(BattleCharacter battleCharacter, BattleCharacter primaryTarget, Skill skill, bool chargedSkill)
    {
        this.battleCharacter = battleCharacter;
        this.primaryTarget = primaryTarget;
        this.skill = skill;
        this.chargedSkill = chargedSkill;
    }
}
