using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs one skill end to end: cooldown, effect processors, action controller playback, post-hit
/// attacks and dialogue triggers.
/// </summary>
public class SkillManager : MonoBehaviour
{
    /// <summary>
    /// character currently targeted
    /// </summary>
    [System.NonSerialized]
    public BattleCharacter m_TargetedCharacter;

    /// <summary>
    /// starts the execution of an action (Skill) -> basically plays the action based on what you specify inside the skill code
    /// </summary>
    /// <param name="battleCharacter">the one inflicting the skill</param>
    /// <param name="target">character targeted when the skill hits it</param>
    /// <param name="skill">our skill object (our action like for instance: Iron Shield)</param>
    /// <param name="bm">battlemanager</param>
    /// <returns></returns>
    public IEnumerator startSkill(BattleCharacter battleCharacter, BattleCharacter target, Skill skill, BattleManager bm, bool overrideNullController = false)
    {
        DialogueManager.Get().ActionStarting();

        // if this is not the "start" action on cooldown, cooldown instead of getting a free turn
        if (skill.skillIndex > 0 && skill.cooldown > 0)
        {
            // skillIndex 0 never gets a cooldown here. A cooldown of 2 sets currentCooldown to 3.
            skill.currentCooldown = skill.cooldown + 1;
        }

        // set up our list of effects
        skill.SpawnEffects(battleCharacter, target);

        // if no controller, simply process all the actions and get out
        if (skill.controller == null && overrideNullController)
        {
            List<BattleCharacter> targets = GetSkillHitTargets(skill, battleCharacter, target);
            List<EffectProcessor> effectsToProcess = EffectProcessor.UseSkillOnAllTargets(skill, battleCharacter, targets);

            for (int index = 0; index < targets.Count; index++)
            {
                effectsToProcess[index].processEverything(battleCharacter, targets[index], true);
            }
            yield break;
        }
        else if (skill.controller == null)
        {
            Debug.LogError("SkillManager.startSkill: Skill " + skill.id + " is trying to play, but its controller is null.");
            yield break;
        }

        // get our action controller prefab from the asset bundles
        GameObject prefab = DMBundleUtil.LoadAsset<GameObject>(skill.controller);
        if (prefab == null)
        {
            Debug.LogError("SkillManager.startSkill: Skill controller prefab " + skill.controller + " does not exist in assetbundles.");
            yield break;
        }

        ActionController actionControllerPrefab = prefab.GetComponent<ActionController>();
        // copy the action controller
        ActionController actionController = Object.Instantiate(actionControllerPrefab);

        // This may force getHitTrigger to getHit and activates the controller. It turns off
        // autoStart so startAction below is the only start.
        AssertValidActionControllerSettings(skill, battleCharacter, target, actionController);

        List<BattleCharacter> targetBattleCharacters = SkillManager.SetupActionController(skill, battleCharacter, target, actionController);

        // Save their current HP's so we can log if they were wounded (HP May have changed already.)
        List<float> preActionHealthAmounts = new List<float>(targetBattleCharacters.Count);
        for (int index = 0; index < targetBattleCharacters.Count; index++)
        {
            preActionHealthAmounts.Add(targetBattleCharacters[index].character.hp);
        }

        // Must run before startAction so any combo override is in place when playback begins.
        TrySetupSpecialAction(battleCharacter, target, actionController, skill, bm);

        // start action
        StartCoroutine(actionController.startAction());

        // wait for how long the action progresses
        while (actionController != null) { yield return null; };

        // *************************
        // **** PROCESS ACTIONS ****
        // *************************

        // caster action everything - This is belongs here because it's a PASSIVE action, and marching to the beat of a different drum
        if (actionController.casterProcessor != null)
        {
            actionController.casterProcessor.processEverything(battleCharacter, target, true);
        }

        // processors and targetChars share indexes from SetupActionController. Effects still
        // queued after playback are applied here, and evaded targets are skipped.
        for (int index = 0; index < actionController.targetChars.Count; index++)
        {
            // Don't process the hit if it was evaded.
            if (!actionController.processors[index].WasEvaded())
            {
                actionController.processors[index].processEverything(battleCharacter, targetBattleCharacters[index], actionController.actionSetup.getHitTrigger == getHitTriggerType.getHit);
            }
        }

        // ************************** //
        // **** POST-PROCESS HITS **** //
        // ************************** //
        for (int index = 0; index < targetBattleCharacters.Count; index++)
        {
            // Targets on the caster's own team are not attacked.
            if (targetBattleCharacters[index].isHeroTeam == battleCharacter.isHeroTeam)
            {
                continue;
            }

            // Attack needs to be processed after the hits have been processed.
            yield return targetBattleCharacters[index].Attacked(battleCharacter, skill);
        }

        // The primary target's team decides between offensive and defensive dialogue for the whole
        // skill.
        if (battleCharacter.isHeroTeam != target.isHeroTeam)
        {
            // Damage has been dealt, call the text chat triggers for wounded characters.
            for (int index = 0; index < targetBattleCharacters.Count; index++)
            {
                // Only living targets that crossed from above WOUNDED_AMOUNT to at or below it
                // during this action trigger the wounded chat.
                if (!targetBattleCharacters[index].character.isDead &&
                    preActionHealthAmounts[index] / targetBattleCharacters[index].character.maxHP > BattleCharacter.WOUNDED_AMOUNT &&
                    targetBattleCharacters[index].character.hp / targetBattleCharacters[index].character.maxHP <= BattleCharacter.WOUNDED_AMOUNT)
                {
                    DialogueManager.Get().CharacterWounded(targetBattleCharacters[index]);
                }
            }

            DialogueManager.Get().OffensiveActionFinished(battleCharacter, target);
        }
        else
        {
            // Defensive action went off successfully.
            DialogueManager.Get().DefensiveActionFinished(battleCharacter, target);
        }

        m_TargetedCharacter = null;
    }

    /// <summary>
    /// A damaging skill against the other team must use getHit, so other settings are overwritten.
    /// A projectile count mismatch is only logged. numTargets 0 (all targets) leaves
    /// individualTargetActions off.
    /// </summary>
    public static void AssertValidActionControllerSettings(Skill skill, BattleCharacter battleCharacter, BattleCharacter target, ActionController actionController)
    {
        if (actionController.actionSetup.getHitTrigger != getHitTriggerType.getHit &&
            battleCharacter.isHeroTeam != target.isHeroTeam &&
            skill.doesDirectDamage)
        {
            actionController.actionSetup.getHitTrigger = getHitTriggerType.getHit;
            Debug.LogWarning($"SkillManager.startSkill: Skill with ID \"{skill.id}\" deals damage but the action controller {actionController.gameObject.name} getHitTrigger is {actionController.actionSetup.getHitTrigger}. Setting the getHitTrigger to getHit.");
        }

        // Sanity check - if we have a skill that has more targets than the # of projectile settings.
        if (skill.numTargets > 1 && actionController.projectileSettings.Length != skill.numTargets)
        {
            Debug.LogError(string.Format(
                "SkillManager.startSkill: Multi-Target skill with ID \"{0}\" has {1} targets and {2} projectiles.",
                skill.id,
                skill.numTargets,
                actionController.projectileSettings.Length));
        }

        actionController.gameObject.SetActive(true);
        actionController.autoStart = false;
        // We need individualTargetActions to support more advanced stuff (Multiple moving projectiles that hit various targets)
        actionController.actionSetup.individualTargetActions = skill.numTargets > 0;
    }

    /// <summary>
    /// Builds one processor per distinct target GameObject. A target listed n times gets n spawned
    /// effect sets in its one processor. The returned list lines up with processors and
    /// targetChars.
    /// </summary>
    public static List<BattleCharacter> SetupActionController(Skill skill, BattleCharacter battleCharacter, BattleCharacter primaryTarget, ActionController actionController)
    {
        // Consolidate hits on effects with the same target.
        List<BattleCharacter> allHitTargets = GetSkillHitTargets(skill, battleCharacter, primaryTarget);

        // Setup Caster-specific processors.
        if (skill.SpawnCasterEffects(battleCharacter, primaryTarget) != null)
        {
            actionController.casterProcessor = new EffectProcessor(
                new List<Effect>(skill.spawnedCasterEffects), skill.isPassive);
        }

        actionController.processors = new List<EffectProcessor>(allHitTargets.Count);

        List<BattleCharacter> distinctTargets = new List<BattleCharacter>();
        List<GameObject> distinctTargetObjects = new List<GameObject>(allHitTargets.Count);

        // A bit of pre-processing first before doing the main loop
        for (int index = 0; index < allHitTargets.Count; index++)
        {
            if (distinctTargetObjects.Contains(allHitTargets[index].gameObject))
            {
                continue;
            }

            int targetIndex = distinctTargetObjects.Count;
            distinctTargetObjects.Add(allHitTargets[index].gameObject);
            distinctTargets.Add(allHitTargets[index]);

            actionController.processors.Add(new EffectProcessor(new List<Effect>(), skill.isPassive));

            // Starts at the first occurrence so it is included, then gathers every later repeat of
            // the same target.
            for (int innerIndex = index; innerIndex < allHitTargets.Count; innerIndex++)
            {
                if (allHitTargets[index] != allHitTargets[innerIndex])
                {
                    continue;
                }

                // With individual target actions, point each projectile at the processor of its target.
                if (actionController.actionSetup.individualTargetActions && innerIndex < actionController.projectileSettings.Length)
                {
                    // Projectile slots follow the raw target list, but each one points at its
                    // target's merged processor.
                    actionController.projectileSettings[innerIndex].targetIndex = targetIndex;
                }

                actionController.processors[targetIndex].AddEffects(
                    skill.SpawnEffects(battleCharacter, allHitTargets[index])
                );
            }
        }

        actionController.targetChars = distinctTargetObjects;
        actionController.character = battleCharacter.gameObject;

        return distinctTargets;
    }

    /// <summary>
    /// numTargets 0 gives every possible target, with the chosen one first. 1 gives only the chosen
    /// target, or none if it is not valid. More than 1 gives the chosen target plus random picks
    /// with repeats.
    /// </summary>
    public static List<BattleCharacter> GetSkillHitTargets(Skill skill, BattleCharacter source, BattleCharacter target)
    {
        List<BattleCharacter> allTargets = SkillTargetManager.SkillTarget.ToCharacterList(
            SkillTargetManager.GetAllPossibleTargets(source, skill)
        );

        // Hit all targets, with the chosen target first
        if (skill.numTargets == 0)
        {
            if (allTargets.Contains(target))
            {
                allTargets.Remove(target);
                allTargets.Insert(0, target);
            }
            return allTargets;
        }

        // A single hit on the chosen target
        if (skill.numTargets == 1)
        {
            return allTargets.Contains(target) ? new List<BattleCharacter>() { target } : new List<BattleCharacter>();
        }

        // Pick multiple targets, starting with the chosen target and adding random ones.
        List<BattleCharacter> hitTargets = new List<BattleCharacter>();
        int randomTargetsPickCount = skill.numTargets;
        if (allTargets.Contains(target))
        {
            hitTargets.Add(target);
            randomTargetsPickCount--;
        }

        // Picks are with replacement. A target may appear more than once, and
        // SetupActionController merges the repeats.
        for (int index = 0; index < randomTargetsPickCount; index++)
        {
            hitTargets.Add(allTargets[Random.Range(0, allTargets.Count)]);
        }
        
        return hitTargets;
    }

    /// <summary>
    /// create our skill manager on our battle scene, this object will handle our skills from now on
    /// </summary>
    /// <returns></returns>
    public static SkillManager createSkillManager()
    {
        GameObject skillmanagerObj = new GameObject("Skill Manager");

        // add our skillmanager component
        return skillmanagerObj.AddComponent<SkillManager>();
    }

    /// <summary>
    /// The first FullTeamCombo or ReuseLastSkill effect wins. Friendship combos are only tried for
    /// direct-damage skills without either.
    /// </summary>
    private void TrySetupSpecialAction(BattleCharacter battleCharacter, BattleCharacter target, ActionController actionController, Skill skill, BattleManager battleManager)
    {
        // Hijack the skillEffect for a different action sequence.
        for (int index = 0; index < skill.spawnedEffects.Count; ++index)
        {
            // FullTeamCombos should have their own actioncontroller chain of damage running
            if (skill.spawnedEffects[index].type == EffectType.FullTeamCombo)
            {
                SetupFullTeamCombo(skill.spawnedEffects[index], target, actionController);
                return;
            }
            else if (skill.spawnedEffects[index].type == EffectType.ReuseLastSkill)
            {
                SetupReuseLastSkill(target, actionController);
                return;
            }
        }

        if (skill.doesDirectDamage)
        {
            actionController.acOverride = SpecialMoveStarter.TryFindFriendshipCombo(battleCharacter, target, actionController);
        }
    }

    /// <summary>
    /// Links each qualifying character's combo controller as the override of the previous one,
    /// forming a chain. Characters with no controller leave the chain where it was.
    /// </summary>
    private void SetupFullTeamCombo(Effect fullTeamComboEffect, BattleCharacter target, ActionController actionController)
    {
        ActionController previousActionController = actionController;

        foreach (BattleCharacter character in BattleManager.GetAllCurrentCharacters())
        {
            if (FullTeamComboEffect.MeetsRequirements(fullTeamComboEffect, character))
            {
                previousActionController.acOverride = SpecialMoveStarter.CreateFriendshipComboController(character, target, previousActionController);

                // For minions and the like
                if (previousActionController.acOverride == null)
                {
                    continue;
                }

                previousActionController.acOverride.playComboText = false;
                previousActionController = previousActionController.acOverride.overrideActionController;
            }
        }
    }

    private void SetupReuseLastSkill(BattleCharacter target, ActionController actionController)
    {
        actionController.acOverride = SpecialMoveStarter.CreateReuseLastSkillController(target, actionController);
        actionController.acOverride.playComboText = false;
    }
}
