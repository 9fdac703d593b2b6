/*
 * Defines Effect subclasses whose behaviour sits in overrides of the base Effect hooks: tooltips,
 * amount setup, Apply or ApplySpecial, turn-start and damage callbacks, and the lazily built
 * sequence chains held in _sequence and _sequenceEffect. StatChangeEffect resolves its amount once
 * in InitializeBuffOrDebuff and formats tooltips from it, while UtilizeEffect and ThresholdEffect
 * pass numbers to follow-up effects through previousAmount. StealTokenEffect must be queued before
 * it is applied: OnQueue sends a server request, the response callback sets a status, and
 * ApplySpecial waits for that status before playing its visual. Several overrides start follow-up
 * Apply coroutines on BattleManager without waiting for them to finish.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StatChangeEffect : Effect
{
    float hpPercent;

    /// <summary>
    /// Set true by InitializeBuffOrDebuff whenever the amount has been resolved into setAmount; it
    /// stays false for a fractionValue source. storesAmount mirrors it.
    /// </summary>
    bool flatValue;

    public override bool storesAmount => flatValue;

    public override string tooltipTitle
    {
        get
        {
            string title = base.tooltipTitle;
            // Only race and affinity stats have a {1} placeholder in their title; the title of any
            // other stat is returned unchanged.
            if (propertyStatAffected.Contains(statAffected))
            {
                string property = this.property;
                // A second visible effect on a race or affinity stat switches {1} to the plural word.
                if (applyTo.character.GetAllEffects(false).Count(x => x.isVisible && propertyStatAffected.Contains(x.statAffected)) > 1)
                {
                    // Race stats get the word "races" and affinity stats get "affinities". The
                    // count above covers every visible race or affinity effect on the character,
                    // so a race effect alongside an affinity effect also switches to the plural.
                    if (statAffected == StatType.raceBonus || statAffected == StatType.raceDefense)
                    {
                        property = "races";
                    }
                    else
                    {
                        property = "affinities";
                    }
                }

                title = title.Replace("{1}", property);
            }

            return title;
        }
    }

    public override string tooltipDescription
    {
        get
        {
            string postFix = Core.Str.EMPTY;
            float statChangeAmount = 0.0f;
            // Flat amounts are shown as they are, except percent stats, which are stored as
            // fractions: a setAmount of 0.15 on crit is shown as 15.
            if (flatValue)
            {
                statChangeAmount = setAmount;
                if (percentStats.Contains(statAffected))
                {
                    statChangeAmount *= 100.0f;
                }
            }
            else
            {
                if (statAffected == StatType.maxHp)
                {
                    postFix = "%";
                }
                
                // A statSourceFraction of 0.2 is shown as 20. The "%" suffix is added only for
                // maxHp.
                statChangeAmount = statSourceFraction * 100.0f;
            }

            string tooltip;
            // Stats that take a property pass it as the second format argument, which fills the
            // {1} in the base description.
            if (propertyStatAffected.Contains(statAffected))
            {
                tooltip = string.Format(base.tooltipDescription, Core.Str.Build(statChangeAmount.ToString(), postFix), property);
            }
            else
            {
                tooltip = string.Format(base.tooltipDescription, Core.Str.Build(statChangeAmount.ToString(), postFix));
            }
            return tooltip;
        }
    }

    /// <summary>
    /// The table is searched by statAffected only when typeID equals the enum name of type. If no
    /// row matches, an error is logged and null is returned.
    /// </summary>
    protected override GSEffectType LookupEffectType()
    {
        if (!Core.Str.Equals(typeID, type.ToString()))
        {
            return base.LookupEffectType();
        }

        // The first row whose statAffected matches is used.
        foreach (var row in GSEffectType.AllByType(type))
        {
            if (row.statAffected == statAffected)
            {
                return row;
            }
        }

        Debug.LogError(
            "Could not find the " + (type == EffectType.Buff ? "Buff" : "Debuff") + " entry in the EffectType table with statAffected \"" + statAffected.ToString() + "\".  Please add a row there for this."
        );
        return null;
    }

    /// <summary>
    /// Resolves the amount from statSource. With result, a setAmount of 5, a previousAmount of 40
    /// and a fraction of 0.5 give 5 + 20 = 25. A fractionValue source leaves both setAmount and
    /// flatValue untouched, so the tooltip shows the fraction times 100.
    /// </summary>
    public override void InitializeBuffOrDebuff()
    {
        if (statSource == StatType.flatValue)
        {
            // The fraction is used as a flat value.
            setAmount = statSourceFraction;
            flatValue = true;
        }
        else if (statSource == StatType.result)
        {
            // Scale the previous amount by the fraction.
            setAmount += previousAmount * statSourceFraction;
            flatValue = true;
        }
        else
        {
            if (statSource != StatType.fractionValue)
            {
                // If statSource is None, then amount is used.
                setAmount = amount;
                flatValue = true;
            }
        }
    }

    /// <summary>
    /// Stats whose tooltip title and description name a race or affinity property.
    /// </summary>
    static List<StatType> propertyStatAffected = new List<StatType>
    {
        StatType.raceBonus,
        StatType.raceDefense,
        StatType.affinityBonus,
        StatType.affinityDefense,
    };

    /// <summary>
    /// Stats stored as fractions that the flat-value tooltip multiplies by 100.
    /// </summary>
    static List<StatType> percentStats = new List<StatType>
    {
        StatType.affinityBonus,
        StatType.affinityDefense,
        StatType.crit,
        StatType.critDamage,
        StatType.defense,
        StatType.raceBonus,
        StatType.raceDefense,
    };
}

/// <summary>
/// Moves random stealable buffs from applyTo to the caster.
/// </summary>
public class StealBuffEffect : Effect
{
    public override IEnumerator Apply(int hitNumber = -1)
    {
        applyTo.SetValueUpdateRequired();

        //Steal buffs from target at random
        List<Effect> stealableBuffs = applyTo.character.GetAllEffects(false).Where(x => x.isStealable && !x.sourceSkill.isPassive).ToList();
        // stacksRequired caps how many are stolen: with a value of 3 and only 2 candidates, 2 are
        // stolen; with no candidates the loop does not run.
        int count = Mathf.Min(stacksRequired, stealableBuffs.Count);
        for (int i = 0; i < count; i++)
        {
            //Get a random buff
            Effect effect = stealableBuffs[Random.Range(0, stealableBuffs.Count)];

            //Remove the buff from the target
            applyTo.character.RemoveEffect(effect);

            //Copy the buff to the caster
            caster.character.StackEffect(effect);

            //Remove the effect from being stealable from future stealable counts
            stealableBuffs.Remove(effect);
        }
        yield break;
    }
}

/// <summary>
/// Steals a token through the server. The visual result waits on the reply to a request sent when
/// the effect is queued.
/// </summary>
public class StealTokenEffect : Effect
{
    /// <summary>
    /// Shared between the server callback and the ApplySpecial coroutine. It is WaitingForServer
    /// from OnQueue until a response arrives.
    /// </summary>
    Status status = Status.None;


    public StealTokenEffect() : base()
    {
    }


    /// <summary>
    /// The request goes out at queue time so the reply can arrive before ApplySpecial runs. The
    /// checks run in order: draft dungeon, then PvP (tournament or regular), then an enemy with a
    /// battleEnemyID. If none matches, no request is sent and the status stays WaitingForServer
    /// until the timeout.
    /// </summary>
    public override void OnQueue()
    {
        base.OnQueue();
        status = Status.WaitingForServer;

        if (BattleInitData.draftDungeon)
        {
            ServerManager.Instance.SendMSG_stealTokenDraftDungeon(caster.character.unitID, applyTo.character.id, StealTokenResponse);
        }
        else if (BattleInitData.pvpID > 0)
        {
            if (BattleInitData.tournament)
            {
                // The tournament request looks up the caster's unit from the current user by class
                // ID instead of using caster.character.unitID.
                ServerManager.Instance.SendMSG_stealTokenTournamentEvent(BattleInitData.pvpOpponentData.userID, BlitzHelper.currentUser.GetUnitByClassID(caster.character.classID).unitID, applyTo.character.unitID, StealTokenResponse);
            }
            else
            {
                ServerManager.Instance.SendMSG_stealTokenPVP(caster.character.unitID, applyTo.character.unitID, BattleInitData.pvpID, BattleInitData.pvpOpponentData.userID, StealTokenResponse);
            }
        }
        else if (applyTo.character.battleEnemyID != null)
        {
            ServerManager.Instance.SendMSG_stealTokenPVE(caster.character.unitID, applyTo.character.battleEnemyID, BattleInitData.battleOverKey, StealTokenResponse);
        }
    }

    /// <summary>
    /// The token counts are stored whatever the result. A true result means success, error codes 1
    /// and 2 map to their own statuses, any other error is logged as FailError, and a reply with
    /// neither success nor an error counts as FailChance.
    /// </summary>
    void StealTokenResponse(ServerObjects.ServerObj_Response resp)
    {
        BattleInitData.stealTokenCounts = resp.stealTokenCounts;
        if (resp.stealTokenResult)
        {
            status = Status.Success;
        }
        else if (resp.error != null && resp.errorCode == 1)
        {
            status = Status.FailLimitReached;
        }
        else if (resp.error != null && resp.errorCode == 2)
        {
            status = Status.FailInvalidRarity;
        }
        else if (resp.error != null)
        {
            Debug.LogError("Steal token had an error: " + resp.error);
            status = Status.FailError;
        }
        else
        {
            status = Status.FailChance;
        }
    }

    public override IEnumerator ApplySpecial(int hitNumber = -1)
    {
        base.ApplySpecial(-1);

        // The wait uses real time, which does not slow down with Time.timeScale, and yields one
        // frame per check for up to 2 seconds.
        float timeOut = Time.realtimeSinceStartup + 2f;
        while (status == Status.WaitingForServer && Time.realtimeSinceStartup < timeOut)
        {
            yield return null;
        }

        // After a timeout the status is still WaitingForServer, so the switch below falls to the
        // generic failure text.
        if (Time.realtimeSinceStartup >= timeOut)
        {
            Debug.LogError("Steal token waiting for server response timed out!  This will be shown as a failure by chance now, but might still be rewarded at the end.");
        }

        // If the prefab cannot be loaded, nothing is shown and the coroutine simply ends.
        GameObject prefab = DMBundleUtil.LoadAsset<GameObject>("Steal_Token");
        if (prefab != null)
        {
            GameObject stealTokenObj = Object.Instantiate(prefab);
            // Parented under the caster's midMarker and reset to identity, so the object sits
            // exactly on the marker at its prefab scale.
            stealTokenObj.transform.SetParent(caster.battleChar.midMarker);

            stealTokenObj.transform.localPosition = Vector3.zero;
            stealTokenObj.transform.localRotation = Quaternion.identity;
            stealTokenObj.transform.localScale = Vector3.one;

            StealTokenFX stealTokenFX = stealTokenObj.GetComponent<StealTokenFX>();

            // FailChance, FailError and a timed-out status all share the default failure text.
            switch (status)
            {
                case Status.Success:
                    stealTokenFX.PlaySuccess(I2.Loc.ScriptLocalization.TXT_SCRIPTS_BattleUI_StealToken_Success, applyTo.character.image);
                    yield break;

                case Status.FailLimitReached:
                    stealTokenFX.PlayFailure(I2.Loc.ScriptLocalization.TXT_SCRIPTS_BattleUI_StealToken_StealLimitReached);
                    yield break;

                case Status.FailInvalidRarity:
                    stealTokenFX.PlayFailure(I2.Loc.ScriptLocalization.TXT_SCRIPTS_BattleUI_StealToken_InvalidRarity);
                    yield break;

                default:
                    stealTokenFX.PlayFailure(I2.Loc.ScriptLocalization.TXT_SCRIPTS_BattleUI_StealToken_Failure);
                    break;
            }
        }
    }

    /// <summary>
    /// Appends a line after a blank line showing the time left until the next day, when the token
    /// count resets.
    /// </summary>
    public static string AlterSkillDescription(Skill skill, string description)
    {
        string tooltipFormat = I2.Loc.ScriptLocalization.Data_GSSkill_description_StealTokenResetsIn;
        string timeString = TimeStringConverter.SecToString(DBTimeHelper.GetSecsTillNextDay(), TimeStringConverter.timeFormat.dayHourMinSec_Letters);
        description = description + "\n\n" + string.Format(tooltipFormat, timeString);
        return description;
    }


    private enum Status
    {
        None,
        WaitingForServer,
        Success,
        FailChance,
        FailLimitReached,
        FailInvalidRarity,
        FailError,
    }
}

public class StunEffect : Effect
{
    public override bool rendersInactive => true;
}

public class TangleEffect : Effect
{
    public override bool rendersInactive => true;
    /// <summary>
    /// Dividing by at least 1 avoids a zero divisor: a duration of 4 gives 0.25, and a duration of
    /// 0 or below gives 1.
    /// </summary>
    protected override float durationFactor => 1.0f / Mathf.Max(1, duration);

    /// <summary>
    /// Runs only for real hits (hitNumber of 0 or more) with an effectID. One chance roll decides
    /// whether every effect in the built sequence starts; each starts as its own coroutine and is
    /// not waited on.
    /// </summary>
    public override bool OnDamageEffectApplied(BattleCharacter attacker, float damageAmount, int hitNumber)
    {
        if (hitNumber >= 0 && !Core.Str.IsEmpty(effectID))
        {
            var eff = GSStaticData<GSEffect>.ByID(effectID);
            if (eff == null)
            {
                // An invalid application effect id is a data error that needs to be reported.
                Debug.LogError("TangleEffect.UpdateApplications: Invalid application effect id \"" + effectID + "\" on tangle with effect id \"" + id + "\".");
            }
            else
            {
                var effect = FromStaticEffect(eff, sourceSkill, caster, applyTo, 1.0f);
                // Each character procs this separately.
                if (effect.RollForChance(-1))
                {
                    for (int effectIndex = 0; effectIndex < effect.sequence.Count; effectIndex++)
                    {
                        BattleManager.Instance().StartCoroutine(effect.sequence[effectIndex].Apply(hitNumber));
                    }
                }
            }
        }

        return base.OnDamageEffectApplied(attacker, damageAmount, hitNumber);
    }

    /// <summary>
    /// Triggers "death" on the first Animator found under the FX object, then adds 0.5 seconds to
    /// the cleanup delay.
    /// </summary>
    public override void CleanUp(float delay = 0.0f)
    {
        if (effectFXGameObject != null)
        {
            // Get the first animator we can find.
            var animator = effectFXGameObject.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.SetTrigger("death");
            }
        }

        // Sleep a little longer for the ice to shatter and glitter
        base.CleanUp(delay + 0.5f);
    }
}

public class TauntEffect : Effect
{
    /// <summary>
    /// Only turns of characters on the other team replay the caster's in-animation; turns of
    /// applyTo's own team return early.
    /// </summary>
    public override void OnTurnStart(BattleCharacter activeCharacter)
    {
        if (activeCharacter.isHeroTeam == applyTo.isHeroTeam)
        {
            return;
        }

        caster.StartCoroutine(PlayInAnimation(temporaryHide: false));
    }
}

public class ThresholdEffect : Effect
{
    /// <summary>
    /// Records whether the effect was invisible when applied, so later threshold checks never make
    /// it visible.
    /// </summary>
    bool hidden = false;

    /// <summary>
    /// Used to detect a transition from unmet to met, so the follow-up effects fire once per
    /// crossing and not on every check.
    /// </summary>
    bool thresholdMetLast = false;

    /// <summary>
    /// Every effect of type Threshold is cast to ThresholdEffect, so this relies on that type only
    /// being used by this class.
    /// </summary>
    public static void CheckThresholds(Character character)
    {
        foreach (Effect effect in character.GetEffectsOfType(EffectType.Threshold))
        {
            ThresholdEffect thresholdEffect = (ThresholdEffect)effect;
            bool thresholdMet = thresholdEffect.ThresholdMet();
            thresholdEffect.isVisible = !thresholdEffect.hidden && thresholdMet;

            // The sequence is rebuilt only when the threshold has just been met and the cached
            // sequence does not yet contain the met effect, which means it was built while the
            // threshold was unmet.
            if (!thresholdEffect.thresholdMetLast && thresholdMet && thresholdEffect.sequence.FirstOrDefault(x => x.id == thresholdEffect.effectID) == null)
            {
                List<string> previousEffectIDs = thresholdEffect.sequence.Select(x => x.effectID).ToList();

                // Clearing the cache makes the sequence getter rebuild using the met branch. Only
                // effects whose IDs were not in the old chain are applied: an old chain of [this,
                // A] and a new one of [this, M, N] apply M and N.
                thresholdEffect._sequence = null;
                List<Effect> thresholdCrossedSequence = thresholdEffect.sequence.Where(x => !previousEffectIDs.Contains(x.effectID)).ToList();

                foreach (Effect sequenceEffect in thresholdCrossedSequence)
                {
                    // Technically this will roll the main effect's chance as well, but that's okay since it's not visible to the player and it's good to have chances on bundled effects anyways
                    if (sequenceEffect.RollForChance(-1))
                    {
                        BattleManager.Instance().StartCoroutine(sequenceEffect.Apply(-1));
                    }
                }
            }

            thresholdEffect.thresholdMetLast = thresholdMet;
        }
    }

    /// <summary>
    /// Null when effectID is empty.
    /// </summary>
    GSEffect meetsThresholdSequenceEffectStatic
    {
        get
        {
            return !Core.Str.IsEmpty(effectID) ? GSStaticData<GSEffect>.ByID(effectID) : null;
        }
    }

    /// <summary>
    /// A new instance is built on every read, carrying over this effect's previousAmount.
    /// </summary>
    Effect meetsThresholdSequenceEffect
    {
        get
        {
            Effect metEffect = FromStaticEffect(meetsThresholdSequenceEffectStatic, sourceSkill, caster, target, 1.0f);
            metEffect.previousAmount = previousAmount;
            return metEffect;
        }
    }

    /// <summary>
    /// Cached after the first read. The chain starts with this effect and then follows
    /// sequenceEffect links from either the met effect or the normal sequence effect, chosen by
    /// ThresholdMet at the moment of building.
    /// </summary>
    public override List<Effect> sequence
    {
        get
        {
            if (_sequence == null)
            {
                _sequence = new List<Effect>() { this };
                Effect seqEffect = ThresholdMet() ? meetsThresholdSequenceEffect : sequenceEffect;
                for (Effect effect = seqEffect; effect != null; effect = effect.sequenceEffect)
                {
                    _sequence.Add(effect);
                }
            }

            return _sequence;
        }
    }

    protected override void ApplyBuffOrDebuff(int hitNumber)
    {
        base.ApplyBuffOrDebuff(hitNumber);

        // Visibility as set by the base call is captured first; after that the effect is shown
        // only while its threshold holds.
        hidden = !isVisible;
        isVisible = !hidden && ThresholdMet();
    }

    /// <summary>
    /// Both sides are rounded before comparing: hp 49.6 becomes 50, and maxHP 100 times 0.5 gives
    /// 50, so the threshold is met. Any other statSourceTarget always counts as met.
    /// </summary>
    public bool ThresholdMet()
    {
        if (statSourceTarget == EffectTargetType.Caster)
        {
            return Mathf.RoundToInt(caster.character.hp) <= Mathf.RoundToInt(caster.character.maxHP * statSourceFraction);
        }
        else if (statSourceTarget == EffectTargetType.Target)
        {
            return Mathf.RoundToInt(target.character.hp) <= Mathf.RoundToInt(target.character.maxHP * statSourceFraction);
        }

        return true;
    }

    protected override void PlayTextWhenApplied(string text = null, int hitNumber = -1)
    {
        // Hide the text because the thresholds can fire off a lot of confusing texts all over the place and it's generally unnecessary
    }
}

public class TriggerOnStackCountEffect : Effect
{
    protected override void ApplyBuffOrDebuff(int hitNumber)
    {
        base.ApplyBuffOrDebuff(hitNumber);

        // Triggers only when the stack count exactly equals stacksRequired. With 3 required, the
        // third stack fires Trigger and then removes every stack of this type.
        List<Effect> stacks = applyTo.character.GetEffectsOfType(type);

        StackAdded(stacks.Count);

        if (stacks.Count == stacksRequired)
        {
            Trigger(hitNumber);

            foreach (Effect stack in stacks)
            {
                applyTo.character.RemoveEffect(stack);
            }
        }
    }

    /// <summary>
    /// Both hooks do nothing here and exist for subclasses.
    /// </summary>
    protected virtual void StackAdded(int stackCount) { }
    protected virtual void Trigger(int hitNumber) { }
}

public class TrueStrikeEffect : Effect
{
}

public class UtilizeEffect : Effect
{
    public override bool hasNoDirectEffect => true;

    /// <summary>
    /// Built once and cached in _sequenceEffect. Its previousAmount is the utility value times
    /// amount: a value of 3 and an amount of 10 give 30.
    /// </summary>
    public override Effect sequenceEffect
    {
        get
        {
            if (_sequenceEffect == null && sequenceStaticEffect != null)
            {
                _sequenceEffect = FromStaticEffect(sequenceStaticEffect, sourceSkill, caster, target, 1.0f);

                if (_sequenceEffect != null)
                {
                    _sequenceEffect.previousAmount = CalculateUtilityValue() * amount;
                }
            }

            return _sequenceEffect;
        }
    }

    public virtual float CalculateUtilityValue()
    {
        return 1.0f;
    }
}

public class UtilizeEffectsEffect : UtilizeEffect
{
    public override float CalculateUtilityValue()
    {
        // The number of effects of resistanceType on applyTo; two such effects give 2.
        return applyTo.character.GetEffectsOfType(resistanceType).Count;
    }
}

public class UtilizePercentHealthMissingEffect : UtilizeEffect
{
    public override float CalculateUtilityValue()
    {
        // Fraction of health missing, clamped to 0 to 1: maxHP 200 and hp 150 give 0.25.
        return Mathf.Clamp01((applyTo.character.maxHP - applyTo.character.hp) / applyTo.character.maxHP);
    }
}

public class WoundEffect : Effect
{
    public override bool preventsHealing => true;
}

public class WyldShieldEffect : Effect
{
    public override bool storesAmount => true;

    /// <summary>
    /// While visible, this effect ends an effect group in EffectProcessor.processActionQueue unless
    /// it is the final hit.
    /// </summary>
    public override bool countsAsActionControllerHit => isVisible;

    public virtual float shieldPreview => 1.0f;
}
