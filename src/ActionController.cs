using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one skill's action (the controller prefab named by GSSkill.controller): each hit runs
/// the matching EffectProcessor's next hit group on its target. When it is done it runs any
/// override controller (combo, reuse) and then destroys itself; SkillManager waits for that.
/// </summary>
public class ActionController : MonoBehaviour
{
    [NonSerialized]
    public EffectProcessor casterProcessor;
    [NonSerialized]
    public List<EffectProcessor> processors = new List<EffectProcessor>();
    [NonSerialized]
    public List<GameObject> targetChars = new List<GameObject>();
    [NonSerialized]
    public GameObject character;
    public bool autoStart = true;
    public ActionSetup actionSetup = new ActionSetup();
    public ProjectileSettings[] projectileSettings = new ProjectileSettings[0];
    [NonSerialized]
    public ACOverride acOverride;

    [Serializable]
    public class ActionSetup
    {
        public getHitTriggerType getHitTrigger = getHitTriggerType.getHit;
        public bool individualTargetActions;
    }

    [Serializable]
    public class ProjectileSettings
    {
        public int targetIndex;
    }

    /// <summary>
    /// A controller that plays after this one (a friendship combo or a reused skill).
    /// </summary>
    public class ACOverride
    {
        public bool playComboText = true;
        public ActionController overrideActionController;
    }

    // A target's name and hp after the hits ("char blob E0.1 62/100 HP", "... dead").
    private static string Result(GameObject target)
    {
        BattleCharacter battleCharacter = target != null ? target.GetComponent<BattleCharacter>() : null;
        if (battleCharacter == null)
        {
            return "?";
        }
        Character c = battleCharacter.character;
        return battleCharacter.name + " " + Mathf.RoundToInt(c.hp) + "/" + Mathf.RoundToInt(c.maxHP) + " HP" + (c.isDead ? " dead" : "");
    }

    private void Start()
    {
        if (autoStart)
        {
            StartCoroutine(startAction());
        }
    }

    /// <summary>
    /// Delivers every hit group to each target in order, then plays the override and destroys the
    /// controller.
    /// </summary>
    public IEnumerator startAction()
    {
        BattleCharacter caster = character != null ? character.GetComponent<BattleCharacter>() : null;
        if (caster != null)
        {
            for (int index = 0; index < processors.Count && index < targetChars.Count; index++)
            {
                BattleCharacter target = targetChars[index] != null ? targetChars[index].GetComponent<BattleCharacter>() : null;
                if (target != null)
                {
                    yield return processors[index].processActionQueue(caster, target, true);
                }
            }
        }

        if (caster != null)
        {
            Debug.Log("Action of " + caster.name + " resolved: " + string.Join(", ", targetChars.ConvertAll(Result)));
        }

        if (acOverride != null && acOverride.overrideActionController != null)
        {
            ActionController next = acOverride.overrideActionController;
            next.autoStart = false;
            yield return next.startAction();
        }

        Destroy(gameObject);
    }
}
