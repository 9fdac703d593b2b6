/// <summary>
/// Brings its unit back once when it dies, with the effect's amount as hp; the effect is used up.
/// </summary>
public class DeathlessEffect : Effect
{
    public void OnDeath()
    {
        BattleCharacter unit = applyTo;
        unit.character.RemoveEffect(this);
        if (!unit.character.isDead || unit.character.HasEffect(EffectType.ReviveBlock))
        {
            return;
        }

        float hp = SourceAmount();
        unit.Revive(hp > 0f ? hp : 1f);
        unit.ShowReviveTextTargetingThis();
    }
}
