/// <summary>
/// Freezes its unit: like a stun it renders the unit inactive, so it skips its turns. Freezes are
/// applied last in a hit group (EffectProcessor).
/// </summary>
public class FreezeEffect : StunEffect
{
}
