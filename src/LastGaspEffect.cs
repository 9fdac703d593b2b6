using System.Collections.Generic;

/// <summary>
/// When its unit dies, fires the follow-up effect that effectID names, cast by the dying unit at
/// the unit whose turn it is (the attacker) when that unit is an enemy, else at itself.
/// </summary>
public class LastGaspEffect : Effect
{
    public void OnDeath()
    {
        GSEffect followUp = !Core.Str.IsEmpty(effectID) ? GSStaticData<GSEffect>.ByID(effectID) : null;
        if (followUp == null || BattleManager.Instance() == null)
        {
            return;
        }

        BattleCharacter dying = applyTo;
        BattleCharacter active = BattleManager.GetActiveCharacter();
        BattleCharacter followUpTarget = active != null && active.isHeroTeam != dying.isHeroTeam && !active.character.isDead ? active : dying;

        Effect effect = FromStaticEffect(followUp, sourceSkill, dying, followUpTarget, 1.0f);
        EffectProcessor processor = new EffectProcessor(new List<Effect>(effect.sequence), true);
        processor.processEverything(dying, followUpTarget, true);
    }
}
