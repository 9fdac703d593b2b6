using System.Collections;

/// <summary>
/// Charges a skill: the unit holds the effect until its next turn, when BattleManager casts
/// chargeUpSkill at target (FinishChargedSkill). The skill is the one that the row's property
/// names by skillID, else the source skill itself.
/// </summary>
public class ChargeUpEffect : Effect
{
    private Skill m_ChargeUpSkill;

    public Skill chargeUpSkill
    {
        get
        {
            if (m_ChargeUpSkill == null && sourceSkill != null)
            {
                GSSkill staticSkill = null;
                if (!Core.Str.IsEmpty(property))
                {
                    var skills = GSSkill.BySkillID(property, false);
                    staticSkill = skills != null && skills.Count > 0 ? skills[0] : null;
                }
                m_ChargeUpSkill = Skill.FromStaticSkill(staticSkill != null ? staticSkill : sourceSkill, sourceSkill.character, sourceSkill.skillIndex);
                m_ChargeUpSkill.isChargeUpHit = true;
            }
            return m_ChargeUpSkill;
        }
    }

    /// <summary>
    /// The charged hit itself does not charge again.
    /// </summary>
    public override IEnumerator Apply(int hitNumber = -1)
    {
        if (sourceSkill != null && sourceSkill.isChargeUpHit)
        {
            yield break;
        }
        yield return base.Apply(hitNumber);
    }
}
