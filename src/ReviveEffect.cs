using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Brings a dead unit back with the source amount as hp, unless a ReviveBlock effect stays on it.
/// </summary>
public class ReviveEffect : Effect
{
    public override IEnumerator Apply(int hitNumber = -1)
    {
        if (applyTo == null || applyTo.character == null)
        {
            yield break;
        }

        if (applyTo.character.isDead && !applyTo.character.HasEffect(EffectType.ReviveBlock))
        {
            float hp = SourceAmount();
            applyTo.Revive(hp);
            applyTo.ShowReviveTextTargetingThis(hitNumber);
            PassAmountOn(hp);
        }

        yield return ApplySpecial(hitNumber);
    }

    public override void PreviewEffect(List<BattleCharacter> possibleTargets, BattleCharacter primaryTarget)
    {
        if (applyTo != null && applyTo.character != null)
        {
            isPreview = true;
            applyTo.character.ApplyHealPreview(SourceAmount(), true);
        }
    }
}
