using System.Collections.Generic;

/// <summary>
/// Holds the source amount (setAmount) that soaks damage before hp; it is removed when used up
/// or when its duration ends.
/// </summary>
public class ShieldEffect : Effect
{
    public override bool storesAmount => true;

    public override void PreviewEffect(List<BattleCharacter> possibleTargets, BattleCharacter primaryTarget)
    {
        if (applyTo != null && applyTo.character != null)
        {
            isPreview = true;
            applyTo.character.AddPreviewShield(SourceAmount());
        }
    }
}
