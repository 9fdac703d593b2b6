using UnityEngine;

/// <summary>
/// Builds the extra controllers that play after an action: friendship combos and reused skills.
/// Each returns the override to hang on the controller, or null when there is none; a reused skill
/// always gets one, empty when there is nothing to reuse.
/// </summary>
public static class SpecialMoveStarter
{
    /// <summary>
    /// Chance of a friendship combo forced by the tutorial; below 0 it is not forced.
    /// </summary>
    public static float tutorialFriendComboForceVal = -1f;

    /// <summary>
    /// On a successful roll, a random living, able ally of the attacker that has a friendship
    /// skill follows up on the target. The chance is only known when the tutorial forces it;
    /// otherwise no combo happens.
    /// </summary>
    public static ActionController.ACOverride TryFindFriendshipCombo(BattleCharacter attacker, BattleCharacter target, ActionController actionController)
    {
        float chance = tutorialFriendComboForceVal >= 0f ? tutorialFriendComboForceVal : 0f;
        if (chance <= 0f || Random.Range(0f, 1f) >= chance)
        {
            return null;
        }

        var allies = attacker.GetAllies().FindAll(x => x != attacker && !x.character.isDead
            && !x.character.IsRenderedInactive() && x.character.friendshipSkill != null);
        if (allies.Count == 0)
        {
            return null;
        }
        return CreateFriendshipComboController(allies[Random.Range(0, allies.Count)], target, actionController);
    }

    public static ActionController.ACOverride CreateFriendshipComboController(BattleCharacter character, BattleCharacter target, ActionController actionController)
    {
        Skill skill = character.character.friendshipSkill;
        if (skill == null)
        {
            skill = character.character.attackSkill;
        }
        return CreateController(character, target, skill);
    }

    public static ActionController.ACOverride CreateReuseLastSkillController(BattleCharacter target, ActionController actionController)
    {
        if (target == null || !target.CanReuseLastSkill())
        {
            return new ActionController.ACOverride();
        }
        ActionUseData last = target.lastUsedSkill;
        return CreateController(target, last.primaryTarget, last.skill) ?? new ActionController.ACOverride();
    }

    static ActionController.ACOverride CreateController(BattleCharacter caster, BattleCharacter target, Skill skill)
    {
        if (caster == null || target == null || skill == null || Core.Str.IsEmpty(skill.controller))
        {
            return null;
        }
        GameObject prefab = DMBundleUtil.LoadAsset<GameObject>(skill.controller);
        if (prefab == null)
        {
            return null;
        }

        GameObject instance = (GameObject)Object.Instantiate(prefab);
        ActionController controller = instance.GetComponent<ActionController>();
        if (controller == null)
        {
            Object.Destroy(instance);
            return null;
        }
        controller.autoStart = false;
        controller.character = caster.gameObject;
        controller.targetChars.Add(target.gameObject);
        controller.processors.Add(new EffectProcessor(skill.SpawnEffects(caster, target), skill.isPassive));

        ActionController.ACOverride acOverride = new ActionController.ACOverride();
        acOverride.overrideActionController = controller;
        return acOverride;
    }
}
