/*
 * Wraps one Character for the length of a battle: it sets up hp, skills, pet and passive effects,
 * orders units by turn priority, and applies damage, healing, death and revival while driving the
 * BattleChar animator and battle text. init must run before the rest, since it links the Character
 * back to this object and builds the active skill list. On each turn start, newTurnStarting
 * rebuilds skill silence and lock times and ticks effect durations. At each turn end,
 * currentTurnEnding plays the effects' end-of-turn actions and drops effects that have ended.
 * ApplyDamage flags a kill, Killed then tries last gasp and Deathless before the delayed death
 * animation, and Revive undoes death and reapplies passives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Core;
using I2.Loc;

public class BattleCharacter : MonoBehaviour, IComparable<BattleCharacter>
{
	public static readonly float WOUNDED_AMOUNT = 0.3f;

    [Serializable]
    public delegate void bossCreated(BattleCharacter c, int hp, int maxHP);
    public static event bossCreated onBossCreated;

    [Serializable]
    public delegate void bossHPUpdated(float hp);
    public static event bossHPUpdated onBossHPUpdate;

	public Transform startingPos;
	public int teamIndex;
	public Character character;
	public Color targettingColor = Color.blue;
	public CPUController cpuController;
	public List<Skill> activeSkills;
	public Skill selectedSkill;
    [NonSerialized]
    public DMCharacterUIHandler currentUIHandler = null;
    public bool isHeroTeam;
    public bool isFirstTurn;
    public bool isValidTarget;
    public bool revived;

	[NonSerialized]
	public DeathEffects2 deathHandler;
	[NonSerialized]
	public BattleChar battleChar; //cached component

    [NonSerialized]
    public bool tutorialCantCrit;
    [NonSerialized]
    public Skill titanPassiveBonusSkill;

	[NonSerialized] //so instance of a scriptable object doesn't get saved 
	public ActionUseData lastUsedSkill;

	private bool m_ValueUpdateRequired = false;
	private bool m_ValueUpdateFrame = false;

	/// <summary>
	/// Sorts turn order with higher priority first: GoFirst units first, then higher Speed (speeds
	/// within low precision count as equal), then higher rarity, then enemies before heroes, then
	/// higher displayPower. A null other compares as equal.
	/// </summary>
	public int CompareTo(BattleCharacter other)
	{
		if (other == null)
		{
			return 0;
		}

		bool hasGoFirst = character.HasEffect(EffectType.GoFirst);
		bool otherHasGoFirst = other.character.HasEffect(EffectType.GoFirst);

		// If only this unit has GoFirst, false.CompareTo(true) gives -1, so this unit goes ahead
		// whatever its speed.
		if (hasGoFirst != otherHasGoFirst)
		{
			// Has go first sorts first (to the front of the list) :)
			return otherHasGoFirst.CompareTo(hasGoFirst);
		}

		if (!Util.ApproximatelyLowPrecision(other.character.Speed, character.Speed))
		{
			return other.character.Speed.CompareTo(character.Speed);
		}

		if (other.character.rarity != character.rarity)
		{
			return other.character.rarity.CompareTo(character.rarity);
		}

		if (other.isHeroTeam != isHeroTeam)
		{
			// Negated bool comparison: with this a hero and other an enemy, false.CompareTo(true)
			// is -1, negated to 1, so the enemy goes first on a full tie of speed and rarity.
			return -other.isHeroTeam.CompareTo(isHeroTeam);
		}

		return other.character.displayPower.CompareTo(character.displayPower);
	}

	public void init(bool isHeroTeam)
	{
		this.isHeroTeam = isHeroTeam;

		// Back-link so code that holds only the Character can reach this battle object.
		this.character.battleCharacter = this;

        if(character.isBoss)
        {
            if(onBossCreated != null)
            {
            }
        }

        if (character.isBoss && IntroManager.Get() != null)
        {
            IntroManager.Get().SetupBoss(this);
        }

        // Full hp and no leftover effects before skills and pet effects are set up.
        character.hp = character.maxHP;
        character.DumpAllEffects();

        name = "char " + character.id;

		initSkills();
		applyPetEffects();
		// Set hp again because the pet's passive effects may have changed maxHP, so the unit
		// starts at its new full hp.
		character.hp = character.maxHP;

		if (isHeroTeam && BattleInitData.draftDungeon)
		{
			ServerObjects.DungeonUnit dungeonUnit = Singleton<DraftDungeonManager>.Instance.GetCharacter(character.unitID);

			if (dungeonUnit != null)
			{
				// Draft dungeon heroes start at their stored hp fraction, e.g. hpPct 0.4 with
				// maxHP 2500 gives hp 1000.
				character.hp = dungeonUnit.hpPct * character.maxHP;
			}
		}
	}

	/// <summary>
	/// Battle text with the same ID shares a queue, so each hit number of a unit, and its text
	/// outside hits, gets its own queue. The ID is the animator string hash built from the unit ID
	/// and the hit number, or the no-hit form for negative numbers.
	/// </summary>
	public int GetBattleTextQueueID(int hitNumber = -1)
	{
		return hitNumber < 0
			? Animator.StringToHash(Str.Build(character.unitID.ToString(), " no hit"))
			: Animator.StringToHash(Str.Build(character.unitID.ToString(), " hit ", hitNumber.ToString()));
	}

	/// <summary>
	/// Applies the active pet's passive skill at once, with this unit as both caster and target.
	/// </summary>
	private void applyPetEffects()
	{
		if (character.activePet != null && character.activePet.passiveSkill != null)
		{
			EffectProcessor processor = new EffectProcessor(character.activePet.passiveSkill.SpawnEffects(this, this), true);

			processor.processEverything(this, this, true);
		}
	}

	/// <summary>
	/// Applies a passive skill without animation. Caster-targeted skills put both their caster and
	/// regular effects on this unit; otherwise a random valid primary target is picked, caster
	/// effects resolve against it and regular effects resolve on each hit target. Nothing happens
	/// when no target is valid.
	/// </summary>
	public void ApplyPassive(Skill skill)
	{
		if (skill.targetType == SkillTargetType.Caster)
		{
			EffectProcessor casterEffectProcessor = new EffectProcessor(skill.SpawnCasterEffects(this, this), true);
			EffectProcessor effectProcessor = new EffectProcessor(skill.SpawnEffects(this, this), true);

			casterEffectProcessor.processEverything(this, this, true);
			effectProcessor.processEverything(this, this, true);

			return;
		}

		List<SkillTargetManager.SkillTarget> allPossibleTargets = SkillTargetManager.GetAllPossibleTargets(this, skill);
		if (allPossibleTargets.Count == 0)
		{
			return;
		}

		int targetNumber = UnityEngine.Random.Range(0, allPossibleTargets.Count);
		BattleCharacter primaryTarget = allPossibleTargets[targetNumber].GetCharacter();

		List<BattleCharacter> targets = SkillManager.GetSkillHitTargets(skill, this, primaryTarget);

		EffectProcessor casterEffect = new EffectProcessor(skill.SpawnCasterEffects(this, primaryTarget), true);
		List<EffectProcessor> effects = EffectProcessor.UseSkillOnAllTargets(skill, this, targets);

		casterEffect.processEverything(this, primaryTarget, true);

		for (int i = 0; i < targets.Count; i++)
		{
			// Relies on UseSkillOnAllTargets returning one processor per target, in the same order
			// as targets.
			effects[i].processEverything(this, targets[i], true);
		}
	}

	/// <summary>
	/// Heroes take the player's guild titan bonus and enemies the opponent's; the skill found is
	/// kept in titanPassiveBonusSkill and applied like any passive.
	/// </summary>
	private void ApplyTitanEffects()
	{
		if (isHeroTeam && BattleInitData.playerGuildTitanInfo != null)
		{
			titanPassiveBonusSkill = GSGuildTitanPassiveBonus.GetGuildTitanPassiveSkill(
					this, 
					BattleInitData.playerGuildTitanInfo.guildTitanID, 
					BattleInitData.playerGuildTitanInfo.currentTitanLvl);

			if(titanPassiveBonusSkill != null)
			{
				ApplyPassive(titanPassiveBonusSkill);
			}
		}
		else if(!isHeroTeam && BattleInitData.opponentGuildTitanInfo != null)
		{
			titanPassiveBonusSkill = GSGuildTitanPassiveBonus.GetGuildTitanPassiveSkill(
				this,
				BattleInitData.opponentGuildTitanInfo.titanID,
				BattleInitData.opponentGuildTitanInfo.level);

			if(titanPassiveBonusSkill != null)
			{
				ApplyPassive(titanPassiveBonusSkill);
			}
		}
	}

	/// <summary>
	/// Titan bonus first, then passives. With applyAll false, passives that have a controller are
	/// skipped because PlayPassives plays them as actions; Revive passes true, so every passive is
	/// reapplied at once.
	/// </summary>
	public void ApplyPassives(bool applyAll)
	{
		ApplyTitanEffects();

		foreach (Skill skill in character.skills)
		{
			if (!skill.isPassive || (!applyAll && skill.controller != null))
			{
				continue;
			}

			ApplyPassive(skill);
		}
	}

	/// <summary>
	/// Coroutine that plays each passive that has a controller as a full battle action on a random
	/// valid target, waiting for each to finish.
	/// </summary>
	public IEnumerator PlayPassives()
	{
		foreach (Skill skill in character.skills)
		{
			if (!skill.isPassive || skill.controller == null)
			{
				continue;
			}

			List<SkillTargetManager.SkillTarget> allPossibleTargets = SkillTargetManager.GetAllPossibleTargets(this, skill);
			if (allPossibleTargets.Count == 0)
			{
				continue;
			}

			float oldMaxHP = character.maxHP;
			int targetNumber = UnityEngine.Random.Range(0, allPossibleTargets.Count);
			BattleCharacter target = allPossibleTargets[targetNumber].GetCharacter();

			yield return BattleManager.Instance().StartAction(new ActionUseData(this, target, skill, false));

			// Keeps the hp fraction when the action changes maxHP: hp 500 of 1000 with maxHP
			// raised to 1200 gives ratio 1.2 and hp 600. The result is rounded and never below 1,
			// so this rescaling cannot kill the unit.
			float percentChange = character.maxHP / oldMaxHP;
			character.hp = Mathf.Max(Mathf.RoundToInt(character.hp * percentChange), 1);
		}
	}

	/// <summary>
	/// Raises the value-update flag and restarts its window; LateUpdate clears it at the end of the
	/// next frame.
	/// </summary>
	public void SetValueUpdateRequired()
	{
		m_ValueUpdateRequired = true;
		m_ValueUpdateFrame = false;
	}

	public bool IsValueUpdateRequired()
	{
		return m_ValueUpdateRequired;
	}

	/// <summary>
	/// Called on every unit whenever any unit's turn starts. Silence and lock times are rebuilt
	/// from current effects, cooldowns and effect durations count down only when this unit is the
	/// active one, and every effect gets OnTurnStart.
	/// </summary>
	public void newTurnStarting(BattleCharacter activeCharacter)
	{
		bool isActiveCharacter = activeCharacter.character.unitID == character.unitID;

		// Reset skill state
		if (activeSkills.Count > 0)
		{
			// Regular attack
			activeSkills[0].silenceDurationRemaining = 0;
			// Index 0 always stays usable: its silence, lock and cooldown are zeroed here and
			// never counted down.
			activeSkills[0].lockDurationRemaining = 0;
			activeSkills[0].currentCooldown = 0;

			for (int i = 1; i < activeSkills.Count; i++)
			{
				activeSkills[i].silenceDurationRemaining = 0;
				List<Effect> silenceEffects = character.GetEffectsOfType(EffectType.Silence);
				for (int j = 0; j < silenceEffects.Count; j++)
				{
					// Silence covers every other skill for the longest remaining silence, e.g.
					// silences with 1 and 3 turns left give 3.
					activeSkills[i].silenceDurationRemaining = Mathf.Max(activeSkills[i].silenceDurationRemaining, silenceEffects[j].durationRemaining);
				}

				activeSkills[i].lockDurationRemaining = 0;
				List<Effect> skillLockouts = character.GetEffectsOfType(EffectType.SkillLockout);
				for (int j = 0; j < skillLockouts.Count; j++)
				{
					// A lockout counts only for the skills it locks; again the longest remaining
					// duration wins.
					if (skillLockouts[j].LocksSkill(activeSkills[i]))
					{
						activeSkills[i].lockDurationRemaining = Mathf.Max(activeSkills[i].lockDurationRemaining, skillLockouts[j].durationRemaining);
					}
				}
			}

			// Cooldowns only tick down on the character's own turn
			if (isActiveCharacter)
			{
				for (int i = 1; i < activeSkills.Count; i++)
				{
					activeSkills[i].currentCooldown--;
				}
			}
		}

		// Effects are visited type by type in enum order, so effects of earlier types start their
		// turn first.
		foreach (EffectType effectType in Enum.GetValues(typeof(EffectType)).Cast<EffectType>())
		{
			List<Effect> effectsOfSameType = character.GetEffectsOfType(effectType);

			if (effectsOfSameType.Count > 0)
			{
				foreach (Effect effect in effectsOfSameType)
				{
					// Once an effect kills the unit, the rest of this type is skipped, and each
					// later type stops at its first effect.
					if (character.isDead)
					{
						break;
					}

					if (activeCharacter.character.unitID == character.unitID)
					{
						if (!effect.isPermanent)
						{
							effect.durationRemaining--;
							SetValueUpdateRequired();
						}
					}

					effect.OnTurnStart(activeCharacter);
				}
			}
		}
	}

	/// <summary>
	/// Coroutine run at turn end: each effect, type by type, may return a wait time for its
	/// end-of-turn action, and the coroutine pauses that long before the next effect. Effects that
	/// have ended are then removed by RemoveEndingEffects.
	/// </summary>
	public IEnumerator currentTurnEnding(BattleCharacter activeCharacter)
	{
		foreach (EffectType effectType in Enum.GetValues(typeof(EffectType)).Cast<EffectType>())
		{
			List<Effect> effectsOfSameType = character.GetEffectsOfType(effectType);

			if (effectsOfSameType.Count > 0)
			{
				foreach (Effect effect in effectsOfSameType)
				{
					if (character.isDead)
					{
						break;
					}

					float waitTime = effect.WaitForEndOfTurnAction(activeCharacter);
					// Waits at or below the epsilon are skipped, so an effect with nothing to show
					// adds no frame delay.
					if (waitTime > Util.SUPER_LOW_PRECISION_EPSILON)
					{
						yield return new WaitForSeconds(waitTime);
					}
				}
			}
		}

		character.RemoveEndingEffects();
	}

	/// <summary>
	/// True only when a last action exists, the unit can act, it is not charging up, and the last
	/// skill still has at least one valid target.
	/// </summary>
	public bool CanReuseLastSkill()
	{
		if (lastUsedSkill == null || character.IsRenderedInactive() || character.HasEffect(EffectType.ChargeUp))
		{
			return false;
		}

		List<SkillTargetManager.SkillTarget> allPossibleTargets = SkillTargetManager.GetAllPossibleTargets(this, lastUsedSkill.skill);
		if (allPossibleTargets == null || allPossibleTargets.Count == 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Runs after a unit is killed. Last gasp effects fire before effects are cleared on death, but
	/// Deathless is looked up afterwards, so it only fires if RemoveAllEffectsOnDeath keeps it.
	/// Returns 1 when last gasp or reincarnation fired, else 0.
	/// </summary>
	public float Killed()
	{
		bool usedLastGasp = TryLastGasp();

		character.RemoveAllEffectsOnDeath();

		bool usedReincarnate = TryReincarnate();

        // A unit that died without getting the killing-hit animation plays its death here, unless
        // Deathless brought it back.
        if(!usedReincarnate && character.isDead && !battleChar.recievedKillingHit)
        {
            Debug.Log(character.id + ".BattleCharacter.Killed: Delayed death completed.");
            battleChar.SetAnimatorDead(true);
            battleChar.TriggerAnimatorHit();
        }

        // Cleared so the next death starts from the no-killing-hit state.
        battleChar.recievedKillingHit = false;
        return (usedReincarnate || usedLastGasp) ? 1f : 0f;
    }

	/// <summary>
	/// Used to apply any needed effects when attacked, such as displaying an animation for Auto Revive.
	/// </summary>
	public IEnumerator Attacked(BattleCharacter attacker, Skill skill)
	{
		// Each stack of a type reports a wait time, with firstStack true only for the first, and
		// the coroutine waits once for the longest: stacks wanting 0.5 and 1.2 seconds give one
		// 1.2 second wait.
		foreach (EffectType effectType in Enum.GetValues(typeof(EffectType)).Cast<EffectType>())
		{
			List<Effect> effectsOfSameType = character.GetEffectsOfType(effectType);

			if (effectsOfSameType.Count > 0)
			{
				bool firstStack = true;
				float waitTime = 0.0f;
				foreach (Effect effect in effectsOfSameType)
				{
					waitTime = Mathf.Max(waitTime, effect.WaitForAttackedAction(attacker, skill, firstStack));
					firstStack = false;
				}

				if (waitTime > Util.SUPER_LOW_PRECISION_EPSILON)
				{
					yield return new WaitForSeconds(waitTime);
				}
			}
		}
	}

	/// <summary>
	/// Returns the whole team list that holds this unit, with itself and dead members included: the
	/// heroes, or the one enemy group containing it. Returns an empty list when there is no
	/// BattleManager, and null with an error when no group holds the unit.
	/// </summary>
	public List<BattleCharacter> GetAllies()
	{
		if (BattleManager.Instance() == null)
		{
			return new List<BattleCharacter>();
		}

		List<BattleCharacter> heroes = BattleManager.Instance().characterManager.heroes.Values.ToList();
		foreach (BattleCharacter hero in heroes)
		{
			if (this == hero)
			{
				return heroes;
			}
		}

		foreach (Dictionary<int, BattleCharacter> enemyGroup in BattleManager.Instance().characterManager.enemies.Values)
		{
			List<BattleCharacter> groupEnemies = enemyGroup.Values.ToList();

			foreach (BattleCharacter e in groupEnemies)
			{
				if (this == e)
				{
					return groupEnemies;
				}
			}
		}

		Debug.LogError("Could not find the allies for Character " + name + " and unitID " + character.unitID);
		return null;
	}

	public int GetSameRaceCount()
	{
		// Counts living allies of the same race and subtracts one for this unit, which is counted
		// only while alive; three living allies of one race, this unit among them, give 2.
		return GetAllies().Count(x => !x.character.isDead && x.character.race == character.race) - 1;
	}

	/// <summary>
	/// The race and affinity modifiers below apply only between opposing teams; a null unit or one
	/// on the same team gives 0.
	/// </summary>
	private float ifOtherTeam(BattleCharacter battleCharacter, Func<float> f)
    {
        if (battleCharacter == null || battleCharacter.isHeroTeam == isHeroTeam)
        {
            return 0f;
        }

        return f();
    }

    public float RaceBonusAgainst(BattleCharacter battleCharacter)
    {
		return ifOtherTeam(battleCharacter, () =>
		{
			return character.RaceBonusAgainstRace(battleCharacter.character.race);
		});
    }

    public float RaceDefenseAgainst(BattleCharacter battleCharacter)
    {
		return ifOtherTeam(battleCharacter, () =>
		{
			return character.RaceDefenseAgainstRace(battleCharacter.character.race);
		});
	}

    public float AffinityBonusAgainst(BattleCharacter battleCharacter)
    {
		return ifOtherTeam(battleCharacter, () =>
		{
			return character.AffinityBonusAgainstAffinity(battleCharacter.character.affinity);
		});
	}

    public float AffinityDefenseAgainst(BattleCharacter battleCharacter)
    {
		return ifOtherTeam(battleCharacter, () =>
		{
			return character.AffinityDefenseAgainstAffinity(battleCharacter.character.affinity);
		});
	}

	/// <summary>
	/// Collects non-passive skills in character order, caching their static effects and clearing
	/// cooldowns. The first becomes the selected skill, which newTurnStarting treats as the regular
	/// attack.
	/// </summary>
	private void initSkills()
	{
		activeSkills = new List<Skill>();

		foreach (Skill skill in character.skills)
		{
			if (skill.isPassive)
			{
				continue;
			}
			//grabbing skills & initing cooldowns
			skill.CacheStaticEffects();
			skill.currentCooldown = 0;
			activeSkills.Add(skill);
		}

		if (activeSkills.Count > 0)
		{
			selectedSkill = activeSkills[0];
		}
	}

	/// <summary>
	/// Reflected text is queued with an icon, while the other texts below start at once; all use
	/// the queue ID for the given hit.
	/// </summary>
	public void ShowReflectedTextTargetingThis(string iconImage, int hitNumber = -1)
	{
		string text = ScriptLocalization.TXT_SCRIPTS_BattleUI_Reflected;
		BattleTextManager.QueueWorldText(battleChar.GetFixedMidPoint(), "status", text, GetBattleTextQueueID(hitNumber), hitNumber, iconImage);
	}

	public void ShowInvulnerableTextTargetingThis(int hitNumber = -1)
	{
		string text = ScriptLocalization.TXT_SCRIPTS_BattleUI_Invulnerable;
		BattleTextManager.StartWorldText(battleChar.GetFixedMidPoint(), "status", text, GetBattleTextQueueID(hitNumber), hitNumber);
	}

	public void ShowMissTextTargetingThis(int hitNumber = -1)
	{
		string text = ScriptLocalization.TXT_SCRIPTS_BattleUI_Miss;
		BattleTextManager.StartWorldText(battleChar.GetFixedMidPoint(), "evasion", text, GetBattleTextQueueID(hitNumber), hitNumber);
	}

	public void ShowReviveTextTargetingThis(int hitNumber = -1)
	{
		string text = ScriptLocalization.TXT_SCRIPTS_BattleUI_Revive;
		BattleTextManager.StartWorldText(battleChar.GetFixedMidPoint(), "heal", text, GetBattleTextQueueID(hitNumber), hitNumber);
	}

	/// <summary>
	/// Rounds the damage, subtracts it and floors hp at 0, or at 1 for heroes in a tutorial battle
	/// that is neither the intro battle nor PvP. For example, hp 40 and amount 57.6 give 58 damage
	/// and hp 0. The kill is reported only on the change from alive to dead, so hits on a unit
	/// already dead are not counted again.
	/// </summary>
	public void ApplyDamage(BattleCharacter caster, float amount, bool triggerHit, string breakdown) //use this function to hit character
	{
		bool wasDead = character.isDead;
		// Read before the hit, so a tutorial hero already held at 1 hp shows Miss text below.
		bool wasAt1HP = Mathf.Approximately(character.hp, 1);

		float roundedAmount = Mathf.Round(amount);
		breakdown += "rounded: " + roundedAmount + "\n";

		character.hp -= roundedAmount;

		bool isTutorialInvulnerability = (isHeroTeam && IntroTutorialManager.isTutorial && !IntroTutorialManager.isIntroBattle && BattleInitData.pvpID <= 0);
		character.hp = Mathf.Max(character.hp, isTutorialInvulnerability ? 1 : 0);

		Debug.Log("Damage breakdown: \n" + breakdown + "\n final health of target character " + character.hp);
		if (menu_BattleOptions.s_FullDamageBreakdownOn)
			PopupManager.Instance().NewOkayPopup("Full Damage Breakdown", breakdown);

		if (!wasDead && character.isDead)
		{
			BattleManager.Instance().charactersKilledThisTurn.Add(this);
			BattleManager.Instance().OnCharacterKilled(this);
		}

		// Battle Text
		if (isTutorialInvulnerability && wasAt1HP)
		{
			ShowMissTextTargetingThis();
		}

        if(character.isBoss && onBossHPUpdate != null)
        {
            onBossHPUpdate(character.hp);
        }

		ThresholdEffect.CheckThresholds(character);

		if (!isHeroTeam)
		{
			// Quests receive the rounded amount, not the hp actually lost after the floor.
			QuestManager.Instance.OnDamageApplied(caster, this, (int)roundedAmount);
		}

		if (triggerHit)
		{
			if (character.isDead)
			{
                battleChar.SetAnimatorDead(true);
			}

			battleChar.TriggerAnimatorHit();
		}
	}

	/// <summary>
	/// Dead units are not healed. The rounded amount is added and hp is clamped to 0..maxHP: hp 900
	/// of 1000 healed by 250.4 gains 250 and ends at 1000.
	/// </summary>
	public void ApplyHeal(float amount, bool triggerBuff, string breakdown)
	{
		if (character.isDead)
		{
			return;
		}

		float roundedAmount = Mathf.Round(amount);
		breakdown += "rounded: " + roundedAmount + "\n";

		character.hp += roundedAmount;
		character.hp = Mathf.Clamp(character.hp, 0, character.maxHP);
		breakdown += "(character hp clamped to maxHP)\n";
		Debug.Log("Heal amount breakdown:\n" + breakdown);
		if (menu_BattleOptions.s_FullDamageBreakdownOn)
			PopupManager.Instance().NewOkayPopup("Full Heal Breakdown", breakdown);

		ThresholdEffect.CheckThresholds(character);

		if (triggerBuff)
		{
			battleChar.TriggerAnimatorBuff();
		}
	}

	/// <summary>
	/// Works only on a dead unit. It shows the animator object that LateUpdate hid, adds the
	/// rounded amount clamped to maxHP and undoes the death effects. It then reapplies every
	/// passive, controller ones too, since Killed cleared effects with RemoveAllEffectsOnDeath.
	/// </summary>
	public void Revive(float amount)
	{
		if (!character.isDead)
		{
			Debug.Log(gameObject.name + "." + GetType().Name + ".Revive: Trying to revive a character that is not dead.");
			return;
		}

		revived = true;
		battleChar.GetAnimator().gameObject.SetActive(true);

		character.hp += Mathf.Round(amount);
		character.hp = Mathf.Clamp(character.hp, 0, character.maxHP);

		deathHandler.UndoDeath();

		ApplyPassives(true);

		ThresholdEffect.CheckThresholds(character);
	}

	/// <summary>
	/// Fires OnDeath on every LastGasp effect and reports whether any existed; the foreach casts
	/// each entry to LastGaspEffect.
	/// </summary>
	public bool TryLastGasp()
	{
		List<Effect> lastGaspEffects = character.GetEffectsOfType(EffectType.LastGasp);

		if (lastGaspEffects.Count > 0)
		{
			foreach (LastGaspEffect lastGaspEffect in lastGaspEffects)
			{
				lastGaspEffect.OnDeath();
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Only the first Deathless effect is used, even when several are present. A unit that is not
	/// dead is logged as an error but still processed.
	/// </summary>
	public bool TryReincarnate()
	{
		if (!character.isDead)
		{
			Debug.LogError("BattleCharacter.TryReincarnate: Trying to reincarnate a character which is not dead.");
		}

		List<Effect> deathlessEffects = character.GetEffectsOfType(EffectType.Deathless);

		if (deathlessEffects.Count > 0)
		{
			DeathlessEffect deathlessEffect = (DeathlessEffect)deathlessEffects[0];
			deathlessEffect.OnDeath();

			return true;
		}

		return false;
	}

	/// <summary>
	/// Caches the death and animation components; DeathEffects2 is found even on inactive children,
	/// and BattleChar gets a link back to this unit.
	/// </summary>
	private void Awake()
	{
		deathHandler = GetComponentInChildren<DeathEffects2>(true);
		if (deathHandler == null)
		{
			Debug.LogError(String.Format("BattleCharacter.Awake: Cannot find DeathEffects2 component on character {0}.", name), gameObject);
		}

		battleChar = GetComponentInChildren<BattleChar>();
		if (battleChar == null)
		{
			Debug.LogError(String.Format("BattleCharacter.Awake: Cannot find BattleChar component on character {0}.", name), gameObject);
		}
		else
		{
			battleChar.battleCharacter = this;
		}
	}

	/// <summary>
	/// The first LateUpdate after SetValueUpdateRequired marks the frame and the second clears the
	/// flag, so IsValueUpdateRequired stays true for the rest of that frame and all of the next.
	/// </summary>
	private void LateUpdate()
	{
		if (m_ValueUpdateRequired)
		{
			if (m_ValueUpdateFrame)
			{
				m_ValueUpdateRequired = false;
				m_ValueUpdateFrame = false;
			}
			else
			{
				m_ValueUpdateFrame = true;
			}
		}

		// Hides the model once the death animation has finished (dead and no longer dying), or at
		// once when no Character is set.
		if (character == null || character.isDead)
		{
			if (character == null || (deathHandler != null && character.isDead && deathHandler.IsDead() && !deathHandler.IsDying()))
			{
				battleChar.GetAnimator().gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Base object text followed by the character id, or by the object name when no Character is
	/// set.
	/// </summary>
	public override string ToString()
	{
		return "{" + base.ToString() + "} " + (character != null ? character.id : name);
	}
}
