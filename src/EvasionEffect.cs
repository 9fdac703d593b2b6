using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A chance to evade detrimental hits. The chances of all stacks add up.
/// </summary>
public class EvasionEffect : Effect
{
    [Newtonsoft.Json.JsonIgnore]
    public float evasionChance
    {
        get { return SourceAmount(); }
    }

    public static bool AttackEvaded(List<Effect> evasionEffects)
    {
        float chance = 0f;
        foreach (Effect effect in evasionEffects)
        {
            EvasionEffect evasion = effect as EvasionEffect;
            if (evasion != null && evasion.isEnabled)
            {
                chance += evasion.evasionChance;
            }
        }
        return Random.Range(0f, 1f) < Mathf.Clamp01(chance);
    }
}
