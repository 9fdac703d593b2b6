/// <summary>
/// A marked unit cannot evade (EffectProcessor skips the evasion roll against it).
/// </summary>
public class MarkEffect : Effect
{
}
