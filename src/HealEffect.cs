using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Heals a living unit by the source amount, up to its max hp. A healing-preventing effect on the
/// unit (Wound) blocks it.
/// </summary>
public class HealEffect : Effect
{
    public override IEnumerator Apply(int hitNumber = -1)
    {
        if (applyTo == null || applyTo.character == null || applyTo.character.isDead)
        {
            yield break;
        }

        float heal = 0f;
        if (!applyTo.character.HasEffectWhere(x => x.preventsHealing))
        {
            heal = SourceAmount();
            applyTo.ApplyHeal(heal, true, Core.Str.Build("heal amount: ", heal.ToString(), "\n"));
            PlayNumberText("heal", heal, hitNumber);
        }

        PassAmountOn(heal);
        yield return ApplySpecial(hitNumber);
    }

    public override void PreviewEffect(List<BattleCharacter> possibleTargets, BattleCharacter primaryTarget)
    {
        if (applyTo != null && applyTo.character != null && !applyTo.character.HasEffectWhere(x => x.preventsHealing))
        {
            isPreview = true;
            applyTo.character.ApplyHealPreview(SourceAmount());
        }
    }
}
