using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A class that contains all the effects of a skill and processes them accordingly
/// </summary>
public class EffectProcessor
{
    /// <summary>
    /// queue of effects we have to process
    /// </summary>
    private Queue<Effect> effectQueue;

    /// <summary>
    /// all the effects from our action / passive / etc.
    /// </summary>
    private List<Effect> effects;

    /// <summary>
    /// The effects to process with the very next action group.
    /// </summary>
    private List<Effect> effectsThisHit;

    /// <summary>
    /// was it evaded?
    /// </summary>
    private bool m_WasEvaded = false;

    /// <summary>
    /// whether or not this was from a passive
    /// </summary>
    private bool m_Passive;


    /// <summary>
    /// Advances after every hit, including misses. It keys the battle text queues and chance rolls.
    /// </summary>
    private int m_HitNumber = 0;


    /// <summary>
    /// simply constructs our effectprocessor given a list of effects and setting whether to use an action / passive type of effect
    /// </summary>
    /// <param name="effects"></param>
    /// <param name="passive"></param>
    public EffectProcessor(List<Effect> effects, bool passive)
    {
        // The caller's list is kept, not copied, and AddEffects appends to it.
        this.effects = effects;
        m_Passive = passive;

        // add the action effects to our queue
        effectQueue = new Queue<Effect>();
        foreach (Effect effect in effects)
        {
            effect.isPassive = m_Passive;
            effectQueue.Enqueue(effect);
            // OnQueue runs as each effect is queued, so steal-token requests start when the
            // processor is built.
            effect.OnQueue();
        }

        effectsThisHit = new List<Effect>(effectQueue.Count);
    }

    public static List<EffectProcessor> UseSkillOnAllTargets(Skill skill, BattleCharacter caster, List<BattleCharacter> targetBattleCharacters)
    {
        // Apply the active skill to all of the targets.
        return targetBattleCharacters.Select(x => new EffectProcessor(
            skill.SpawnEffects(caster, x), skill.isPassive
        )).ToList();
    }

    public void AddEffects(List<Effect> effects)
    {
        this.effects.AddRange(effects);
        foreach (Effect effect in effects)
        {
            effect.isPassive = m_Passive;
            effectQueue.Enqueue(effect);
            effect.OnQueue();
        }
    }

    public bool WasEvaded()
    {
        return m_WasEvaded;
    }

    /// <summary>
    /// for passives, processes all the actions / effects at the start of the battle
    /// </summary>
    /// <param name="caster"></param>
    /// <param name="target"></param>
    /// <param name="canDeliverHit"></param>
    public void processEverything(BattleCharacter caster, BattleCharacter target, bool canDeliverHit)
    {
        BattleChar targetBattleChar = target.gameObject.GetComponentInChildren<BattleChar>();
        // Captured first, so the death animation plays only for a kill made by these effects.
        bool wasntDeadAlreadyBefore = !target.character.isDead;

        // The queue is read but not emptied here.
        BattleManager.Instance().StartCoroutine(processActionGroup(effectQueue.ToList(), caster, target));

        // A final kill was dealt - finish up all death stuff.
        if (canDeliverHit && wasntDeadAlreadyBefore && target.character.isDead)
        {
            targetBattleChar.SetAnimatorDead(true);
            target.battleChar.TriggerAnimatorHit();
        }
    }

    public void dequeueAction()
    {
        if (effectQueue.Count > 0)
            effectQueue.Dequeue();
    }

    /// <summary>
    /// processes actions from our action queue that are of the same group from their (front of queue).
    /// (iteratable aka a coroutine process).
    /// </summary>
    /// <param name="caster">character casting the action/skill/passive</param>
    /// <param name="target">target of the action</param>
    /// <param name="finalHit">to override the end action sequence so you don't need to have two ActionSetups in your ActionController</param>
    /// <returns></returns>
    public IEnumerator processActionQueue(BattleCharacter caster, BattleCharacter target, bool finalHit)
    {
        BattleChar targetBattleChar = target.gameObject.GetComponentInChildren<BattleChar>();

        bool detrimentalOrDamaging = false;

        effectsThisHit.Clear();
        // Dequeues up to and including the first effect that counts as an action-controller hit. A
        // final hit takes everything left.
        int count = effectQueue.Count;
        for (int index = 0; index < count; index++)
        {
            effectsThisHit.Add(effectQueue.Dequeue());
            detrimentalOrDamaging |= effectsThisHit[index].isDetrimental || effectsThisHit[index].doesDirectDamage;

            if (!finalHit && effectsThisHit[index].countsAsActionControllerHit)
            {
                break;
            }
        }
        
        // TrueStrike on the caster or Mark on the target rules out evasion. Evasion is only rolled
        // against the other team, and only for groups with a detrimental or damaging effect.
        bool canEvade = !caster.character.HasEffect(EffectType.TrueStrike) && !target.character.HasEffect(EffectType.Mark);
        if (caster.isHeroTeam != target.isHeroTeam && detrimentalOrDamaging && canEvade && target.character.RollForEvasion())
        {
            // missed the enemy! 
            m_WasEvaded = true;
            target.ShowMissTextTargetingThis(m_HitNumber);
            // Advanced on a miss too, so the next hit gets its own text queue.
            m_HitNumber++;
            // nothing is initialized
            yield break;
        }

        yield return processActionGroup(effectsThisHit, caster, target);

        // Final death effect.
        if (finalHit && target.character.isDead)
        {
            targetBattleChar.SetAnimatorDead(true);
        }

        m_HitNumber++;
    }

    /// <summary>
    /// Process all of the effects in a group.
    /// </summary>
    /// <param name="effects"></param>
    /// <param name="caster"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public IEnumerator processActionGroup(List<Effect> effects, BattleCharacter caster, BattleCharacter target)
    {
        for (int index = 0; index < effects.Count; index++)
        {
            // Freezing effects are always applied last, because they mess up the battle FX.
            if (effects[index].type == EffectType.Freeze || effects[index].type == EffectType.Chill)
            {
                continue;
            }

            BattleManager.Instance().StartCoroutine(processSingleAction(effects[index]));
        }

        // Do all Freezing effects last
        for (int index = 0; index < effects.Count; index++)
        {
            if (effects[index].type != EffectType.Freeze && effects[index].type != EffectType.Chill)
            {
                continue;
            }

            BattleManager.Instance().StartCoroutine(processSingleAction(effects[index]));
        }

        // Make sure all the text items are displayed for this hit.
        BattleTextManager.TriggerQueue(caster.GetBattleTextQueueID(m_HitNumber));
        // Target's BattleTxt For This Hit
        BattleTextManager.TriggerQueue(target.GetBattleTextQueueID(m_HitNumber));

        yield break;
    }

    private IEnumerator processSingleAction(Effect effect)
    {
        // Each effect rolls its chance on its own, and a failed roll skips it silently.
        if (!effect.RollForChance(m_HitNumber))
        {
            yield break;
        }

        // applyTo is checked before the redirect, so reflection depends on the original target's
        // effects.
        if (effect.isReflectable && effect.applyTo.character.HasEffect(EffectType.ReflectDetrimentalEffects))
        {
            effect.reflectedFromTarget = effect.target;
            effect.target = effect.caster;
            effect.reflectedFromTarget.ShowReflectedTextTargetingThis(effect.effectType.iconImage, m_HitNumber);
        }

        yield return effect.Apply(m_HitNumber);
    }
}
