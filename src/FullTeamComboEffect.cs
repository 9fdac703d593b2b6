/// <summary>
/// Makes the caster's whole team join the attack: each qualifying ally adds its combo
/// controller to the chain (SkillManager.SetupFullTeamCombo).
/// </summary>
public class FullTeamComboEffect : Effect
{
    /// <summary>
    /// The combo controllers deal the hits; the effect itself stays off the target.
    /// </summary>
    public override bool hasNoDirectEffect => true;

    /// <summary>
    /// A living, able ally of the caster, other than the caster, joins the combo.
    /// </summary>
    public static bool MeetsRequirements(Effect effect, BattleCharacter character)
    {
        if (effect == null || character == null || effect.caster == null || character == effect.caster)
        {
            return false;
        }
        return character.isHeroTeam == effect.caster.isHeroTeam
            && !character.character.isDead
            && !character.character.IsRenderedInactive();
    }
}
