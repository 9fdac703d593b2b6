using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Deals damage: the source amount times the caster's damage multiplier, scaled by race and
/// affinity modifiers and the target's defense, a crit (when the type can crit) multiplying it by
/// the caster's crit damage. Shields soak it first. The target's effects then react to the hit.
/// </summary>
public class DamageEffect : Effect
{
    public override IEnumerator Apply(int hitNumber = -1)
    {
        if (applyTo == null || applyTo.character == null || applyTo.character.isDead)
        {
            yield break;
        }

        bool crit;
        float damage = AbsorbWithShields(CalculateDamage(true, out crit));
        applyTo.ApplyDamage(caster, damage, true, breakdown);
        PlayNumberText(crit ? "crit" : "damage", damage, hitNumber);

        foreach (Effect effect in new List<Effect>(applyTo.character.GetAllEffects(true)))
        {
            effect.OnDamageEffectApplied(caster, damage, hitNumber);
        }

        PassAmountOn(damage);
        yield return ApplySpecial(hitNumber);
    }

    public override void PreviewEffect(List<BattleCharacter> possibleTargets, BattleCharacter primaryTarget)
    {
        if (applyTo != null && applyTo.character != null)
        {
            isPreview = true;
            applyTo.character.ApplyDamagePreview(CalculateDamage(false));
        }
    }
}
