/// <summary>
/// Whose stats an effect reads: the caster's or the target's.
/// </summary>
public enum EffectTargetType
{
    Caster,
    Target,
}
