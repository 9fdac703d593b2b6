/// <summary>
/// Detrimental effects that the other team casts at its unit go back to their caster
/// (EffectProcessor redirects them).
/// </summary>
public class ReflectDetrimentalEffectsEffect : Effect
{
}
