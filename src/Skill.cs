/*
 * Turns a static skill row into a battle instance for one character and works out its runtime
 * state from that character. FromStaticSkill copies the row and binds the character and slot.
 * skillIndex, level and sequence are then resolved lazily from the character's skill IDs and unit
 * keys, and stay cached until ClearCache resets them. In battle, SpawnCasterEffects and
 * SpawnEffects expand the configured effects into runnable Effect lists. PreviewSkill passes those
 * lists through PreviewEffects to show results before casting, and holds combo and charge-up
 * effects back until every other effect has been previewed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class Skill : GSSkill
{
	public bool isChargeUpHit;
	public List<Effect> spawnedEffects;
    public List<Effect> spawnedCasterEffects;
    /// <summary>
    /// IsSilenced and IsLocked treat any value above zero as active, so zero or a negative value
    /// leaves the skill free.
    /// </summary>
    public int silenceDurationRemaining;
    public int lockDurationRemaining;

    int _currentCooldown = 0;
    public int currentCooldown
    {
        get
        {
            return _currentCooldown;
        }
        set
        {
            _currentCooldown = Mathf.Max(0, value);
        }
    }

    public bool IsSilenced()
    {
        return silenceDurationRemaining > 0;
    }

    public bool IsLocked()
    {
        return lockDurationRemaining > 0;
    }

    public bool IsOnCooldown()
    {
        return currentCooldown > 0;
    }

    public bool IsUseable()
    { 
        return !IsLocked() && !IsSilenced() && !IsOnCooldown();
    }

    public Character character;

	public bool isCounter;
	

    /// <summary>
    /// Clones the static row by a JSON round trip, so only members that Json.NET serializes carry
    /// over. The character and slot are then attached by hand because they are fields of Skill, not
    /// of the static row. A null row yields null. A non-negative skillIndex presets the slot and
    /// skips the ID matching in skillIndex; the default -1 leaves the slot to be resolved on first
    /// read.
    /// </summary>
    public static Skill FromStaticSkill(GSSkill staticSkill, Character sourceCharacter, int skillIndex = -1)
    {
        if (staticSkill == null)
        {
            return null;
        }

        string json = Newtonsoft.Json.JsonConvert.SerializeObject(staticSkill);
        Skill instancedSkill = Newtonsoft.Json.JsonConvert.DeserializeObject<Skill>(json);
        instancedSkill.character = sourceCharacter;
        instancedSkill._skillIndex = skillIndex;
        return instancedSkill;
    }
	
	/// <summary>
	/// Key ID of the next level's upgrade, or -1 once the skill is at level 60 or above. For
	/// example, slot 1 at level 4 gives 1000 + 60 + 5 = 1065.
	/// </summary>
	public int upgradeCraftingID
	{
		get {
			if (level >= 60)
				return -1;
			return craftingIDForLevel(level + 1);
		}
	}

	/// <summary>
	/// Returns 0 instead of an ID for slots outside 0–5, which covers both the friendship slot 6
	/// and an unresolved -1.
	/// </summary>
	protected int craftingIDForLevel(int skillLevel)
	{
		if (skillIndex < 0 || skillIndex > 5)
		{
			Debug.LogError("Skill: Invalid skill index (" + skillIndex + ") when determining crafting id for skill: " + id);
			return 0;
		}
		
		// the string-based (_20, _21) keys didn't go past level 20 and were a pain to work with
		// so we started making unitkeys for all skill levels
		return unitkeyIDForLevel(skillLevel);
	}

	/// <summary>
	/// Each of slots 0–5 owns a block of IDs starting at 1000 + slot × 60; slot 2 at level 7 gives
	/// 1000 + 120 + 7 = 1127. Out-of-range slots are logged but still get a number from the same
	/// formula.
	/// </summary>
	protected int unitkeyIDForLevel(int skillLevel)
	{
		if (skillIndex < 0 || skillIndex > 5)
		{
			Debug.LogError("Skill: Invalid skill index (" + skillIndex + ") when determining unit key id for skill: " + id);
		}
		
		// the string-based (_20, _21) keys didn't go past level 20 and were a pain to work with
		// so we started making unitkeys for all skill levels
		return 1000 + (skillIndex * 60) + skillLevel;
	}
	
	int _level = -1;
	int levelCacheTotalKeys = -1;			// invalidate cache when unit keys change
	public int level
	{
		get
		{
			// Rescans only when nothing is cached or the character's key count has changed;
			// swapping keys while keeping the count keeps the old value until ClearCache.
			if (_level < 0 || levelCacheTotalKeys != character.unitKeys.Count)
			{
				levelCacheTotalKeys = character.unitKeys.Count;
				
				if (skillIndex < 0 || skillIndex > 5)
				{
					Debug.LogError("Skill: Invalid skill index (" + skillIndex + ") when looking up level for skill: " + id);
				}
				
				// Slot 5 always reports 60 without reading keys, and this early return leaves
				// _level unset, so the check runs again on every read.
				if (skillIndex == 5)
					return 60;
				
				_level = 1;
				
				// The level is the highest level from 2 to 59 whose key the character holds, and 1
				// if it holds none, so the scanned result stays within 1–59.
				for (int i = 2; i < 60; i++)
				{
					if (character.HasKey(unitkeyIDForLevel(i)))
						_level = i;
				}
			}
			
			return _level;
		}
	}

	int _skillIndex = -1;
	public int skillIndex
	{
		get
		{
			// An unresolved -1 is looked up again on each read. The checks are not exclusive, so
			// if one ID fills several slots the last match wins; the friendship skill maps to 6,
			// and an ID that matches nothing stays -1.
			if (_skillIndex < 0)
			{				
				if (skillID == character.skillID1)
					_skillIndex = 0;
				if (skillID == character.skillID2)
					_skillIndex = 1;
				if (skillID == character.skillID3)
					_skillIndex = 2;
				if (skillID == character.skillID4)
					_skillIndex = 3;
				if (skillID == character.skillID5)
					_skillIndex = 4;
				if (skillID == character.skillID6)
					_skillIndex = 5;
				if (skillID == character.friendshipSkillID)
					_skillIndex = 6;
			}
			
			return _skillIndex;
		}
	}
	
	public bool isFriendshipSkill
	{
		get {return skillIndex == 6;}
	}
	
	public bool isEnabled
	{
		get
		{
			// When sameRaceRequired is positive, the skill needs at least that many from
			// GetSameRaceCount; zero or less turns the check off.
			if (sameRaceRequired > 0 && character.battleCharacter.GetSameRaceCount() < sameRaceRequired)
				return false;
			
			return true;
		}
	}

    private GSTooltip _infoTooltip;
    /// <summary>
    /// Built on the first call and reused afterwards. ClearCache does not reset it, so later
    /// changes to the name, description or cooldown do not appear. If staticEffectsWithSequences
    /// holds a StealToken effect, StealTokenEffect rewrites the description first; a positive
    /// cooldown then appends a yellow, localized cooldown line.
    /// </summary>
    public GSTooltip GenerateTooltip()
    {
        if (_infoTooltip == null)
        {
            _infoTooltip = new GSTooltip();
            _infoTooltip.id = id;
            _infoTooltip.localizedHeaderText = localizedDisplayName.ToUpper();
            _infoTooltip.localizedInfoText = localizedDescription;

            var hasStealTokenEffect = staticEffectsWithSequences.Any(effect => effect.type == EffectType.StealToken);
            if(hasStealTokenEffect)
				_infoTooltip.localizedInfoText = StealTokenEffect.AlterSkillDescription(this, localizedDescription);

            if (cooldown > 0)
            {
                _infoTooltip.localizedInfoText += 
                    "\n<color=#" 
                    + ColorUtility.ToHtmlStringRGBA(ColorConstants.skillNameYellow) + ">"
                    + string.Format(I2.Loc.ScriptLocalization.TXT_SCRIPTS_Skills_CooldownTurns, cooldown) + "</color>";
            }
        }

        return _infoTooltip;
    }

	protected List<Skill> _sequence;
	/// <summary>
	/// Follows sequenceSkill links from this skill and caches the chain with this skill first. A
	/// repeated ID stops the walk with an error, so a loop A → B → A yields [A, B] instead of
	/// running forever.
	/// </summary>
	public virtual List<Skill> sequence
	{
		get
		{
			if (_sequence == null)
			{
				_sequence = new List<Skill>(){ this };
				
				Skill cur = this.sequenceSkill;
				while (cur != null)
				{
                    if (_sequence.Any(x => x.id == cur.id))
                    {
                        Debug.LogError("infinite sequence loop detected.  while determining " + this.id + "'s sequence, found that " + cur.id 
                                + " is already part of the sequence.");
                        break;
                    }

					_sequence.Add(cur);
					cur = cur.sequenceSkill;
				}
			}
			return _sequence;
		}
	}
	
	protected Skill _sequenceSkill;
	/// <summary>
	/// Instantiated lazily from sequenceStaticSkill with this skill's character and slot; null when
	/// no follow-up skill is configured.
	/// </summary>
	public virtual Skill sequenceSkill
	{
		get
		{
			if (_sequenceSkill == null && sequenceStaticSkill != null)
			{
				_sequenceSkill = FromStaticSkill(sequenceStaticSkill, character, skillIndex);
			}
			return _sequenceSkill;
		}
	}

	/// <summary>
	/// Replaces spawnedCasterEffects on every call: an empty list when no caster effect is set,
	/// otherwise the whole effect sequence spawned with casterFraction1.
	/// </summary>
	public List<Effect> SpawnCasterEffects(BattleCharacter caster, BattleCharacter target)
	{
		if (staticCasterEffect == null)
		{
            spawnedCasterEffects = new List<Effect>();
		}
		else
		{
            spawnedCasterEffects = new List<Effect>(Effect.FromStaticEffect(staticCasterEffect, this, caster, target, casterFraction1).sequence);
		}
		return spawnedCasterEffects;
	}
	
	/// <summary>
	/// Rebuilds spawnedEffects for one target from effect1, effect2 and effect3 in that order. Each
	/// is resolved by ID, paired with its own fraction and expanded to its whole sequence; unset
	/// slots add nothing.
	/// </summary>
	public List<Effect> SpawnEffects(BattleCharacter caster, BattleCharacter target)
	{
		spawnedEffects = new List<Effect>(staticEffects.Count);
		
		if (effect1 != null)
			spawnedEffects.AddRange(Effect.FromStaticEffect(GSStaticData<GSEffect>.ByID(effect1), this, caster, target, fraction1).sequence);
		
		if (effect2 != null)
			spawnedEffects.AddRange(Effect.FromStaticEffect(GSStaticData<GSEffect>.ByID(effect2), this, caster, target, fraction2).sequence);
		
		if (effect3 != null)
			spawnedEffects.AddRange(Effect.FromStaticEffect(GSStaticData<GSEffect>.ByID(effect3), this, caster, target, fraction3).sequence);
		
		return spawnedEffects;
	}
	
	/// <summary>
	/// Caster effects are previewed once against the primary target. Main effects are spawned once
	/// for a single-target skill and otherwise once per possible target, each spawn replacing
	/// spawnedEffects. The combo and charge-up slots are shared across all passes through ref, so
	/// at most one of each is kept, and those two are previewed last, after all damage previews.
	/// </summary>
	public void PreviewSkill(List<BattleCharacter> possibleTargets, BattleCharacter primaryTarget)
	{
		Effect fullTeamComboEffect = null;
        Effect chargeUpEffect = null;

        List<Effect> casterEffects = SpawnCasterEffects(character.battleCharacter, primaryTarget);
        PreviewEffects(casterEffects, possibleTargets, primaryTarget, ref fullTeamComboEffect, ref chargeUpEffect);

        if (numTargets == 1)
        {
            List<Effect> preProcessedEffects = SpawnEffects(character.battleCharacter, primaryTarget);
			PreviewEffects(preProcessedEffects, possibleTargets, primaryTarget, ref fullTeamComboEffect, ref chargeUpEffect);
        }
        else
        {
            for (int j = 0; j < possibleTargets.Count; j++)
            {
                List<Effect> preProcessedEffects = SpawnEffects(character.battleCharacter, possibleTargets[j]);
                PreviewEffects(preProcessedEffects, possibleTargets, primaryTarget, ref fullTeamComboEffect, ref chargeUpEffect);
            }
        }


        if (fullTeamComboEffect != null)
        {
            fullTeamComboEffect.PreviewEffect(possibleTargets, primaryTarget);
        }

        if (chargeUpEffect != null)
        {
            chargeUpEffect.PreviewEffect(possibleTargets, primaryTarget);
        }
    }

    /// <summary>
    /// LastGasp effects are skipped. The first FullTeamCombo and the first ChargeUp are captured
    /// into the ref slots, and a second one of either type is logged and not kept. Every other
    /// effect is previewed at once, with its breakdown logged when present.
    /// </summary>
    void PreviewEffects(List<Effect> effects, List<BattleCharacter> possibleTargets, BattleCharacter primaryTarget, ref Effect fullTeamComboEffect, ref Effect chargeUpEffect)
    {
        for (var i = 0; i < effects.Count; i++)
        {
            // skip last gasp
            if (effects[i].type == EffectType.LastGasp)
            {
                continue;
            }

            // postpone effects that preview things other than damage numbers
            if (effects[i].type == EffectType.FullTeamCombo)
            {
                if (fullTeamComboEffect == null)
                    fullTeamComboEffect = effects[i];
                else
                    Debug.LogError("Skill.PreviewEffects: Skill with id \"" + id + "\" triggers multiple charge up effects.");
            }
            else if (effects[i].type == EffectType.ChargeUp)
            {
                if (chargeUpEffect == null)
                    chargeUpEffect = effects[i];
                else
                    Debug.LogError("Skill.PreviewEffects: Skill with id \"" + id + "\" triggers multiple charge up effects.");
            }
            else
            {
                effects[i].PreviewEffect(possibleTargets, primaryTarget);
                if(!Core.Str.IsEmpty(effects[i].breakdown))
                    Debug.Log("(Preview)" + effects[i].breakdown);
            }
        }
    }
	
	/// <summary>
	/// Drops every cached value so level, slot, sequence and spawned effects are rebuilt on next
	/// use. The slot is worked out again from the character's skill IDs, so an index passed to
	/// FromStaticSkill is not kept.
	/// </summary>
	public override void ClearCache ()
	{
		base.ClearCache ();

		// reset cached values
		_level = -1;
		levelCacheTotalKeys = -1;
		_skillIndex = -1;
		_sequence = null;
		_sequenceSkill = null;
		spawnedEffects = null;
        spawnedCasterEffects = null;
    }
}
