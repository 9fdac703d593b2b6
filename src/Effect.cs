using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// One effect instance in battle: a copy of its GSEffect row bound to a skill, a caster and a
/// target. FromStaticEffect builds the subclass that the row's EffectType names. Apply puts the
/// effect on the target's effect list for its duration, where the battle code reads it; subclasses
/// (DamageEffect, HealEffect, ...) change that through the virtual members.
/// </summary>
public class Effect : GSEffect
{
	[JsonIgnore]
	public BattleCharacter caster;
	[JsonIgnore]
	public BattleCharacter target;
	/// <summary>
	/// Set when the effect was reflected back at its caster: the unit it was meant for.
	/// </summary>
	[JsonIgnore]
	public BattleCharacter reflectedFromTarget;
	[JsonIgnore]
	public Skill sourceSkill;
	[JsonIgnore]
	public GameObject effectFXGameObject;

	/// <summary>
	/// Chance (0..1) that the effect takes hold, from the skill slot's fraction.
	/// </summary>
	[JsonIgnore]
	public float chance = 1f;
	[JsonIgnore]
	public int durationRemaining;
	/// <summary>
	/// Amount held by the effect (a flat stat change or a shield).
	/// </summary>
	[JsonIgnore]
	public float setAmount;
	/// <summary>
	/// Amount of the effect before it in the chain, for "result" sources.
	/// </summary>
	[JsonIgnore]
	public float previousAmount;
	[JsonIgnore]
	public bool isPassive;
	[JsonIgnore]
	public bool isPreview;
	[JsonIgnore]
	public bool isPetEffect;
	[JsonIgnore]
	public string breakdown;

	[JsonIgnore]
	protected List<Effect> _sequence;
	[JsonIgnore]
	protected Effect _sequenceEffect;

	[JsonIgnore]
	private bool? m_IsVisible;
	[JsonIgnore]
	private GSEffectType m_EffectType;
	[JsonIgnore]
	private bool m_EffectTypeLooked;
	/// <summary>
	/// The first effect of the chain; the others share its chance roll for each hit.
	/// </summary>
	[JsonIgnore]
	private Effect m_ChainHead;
	[JsonIgnore]
	private Dictionary<int, bool> m_Rolls = new Dictionary<int, bool>();
	[JsonIgnore]
	private bool m_AnimationStopped;
	/// <summary>
	/// True for the skill's caster effect and its chain: they land on the caster, and target is
	/// the skill's primary target.
	/// </summary>
	[JsonIgnore]
	private bool m_OnCaster;

	public Effect()
	{
	}

	/// <summary>
	/// Copies the row (a JSON round trip) into the subclass for its type and binds it. Null for a
	/// null row.
	/// </summary>
	public static Effect FromStaticEffect(GSEffect staticEffect, Skill sourceSkill, BattleCharacter caster, BattleCharacter target, float fraction)
	{
		if (staticEffect == null)
		{
			return null;
		}

		string json = JsonConvert.SerializeObject(staticEffect);
		Effect effect = (Effect)JsonConvert.DeserializeObject(json, ClassForType(staticEffect.type));
		effect.sourceSkill = sourceSkill;
		effect.caster = caster;
		effect.target = target;
		effect.chance = fraction;
		effect.durationRemaining = effect.duration;
		GSEffect casterEffect = sourceSkill != null ? sourceSkill.staticCasterEffect : null;
		effect.m_OnCaster = casterEffect != null && (casterEffect == staticEffect || casterEffect.staticSequence.Contains(staticEffect));
		effect.isPetEffect = sourceSkill != null && caster != null && caster.character != null
			&& caster.character.activePet != null && caster.character.activePet.passiveSkill == sourceSkill;
		return effect;
	}

	/// <summary>
	/// The class that carries out an effect type.
	/// </summary>
	public static Type ClassForType(EffectType type)
	{
		switch (type)
		{
			case EffectType.Buff:
			case EffectType.Debuff:
				return typeof(StatChangeEffect);
			case EffectType.ChargeUp:
				return typeof(ChargeUpEffect);
			case EffectType.Chill:
				return typeof(ChillEffect);
			case EffectType.Damage:
				return typeof(DamageEffect);
			case EffectType.Deathless:
				return typeof(DeathlessEffect);
			case EffectType.Evasion:
				return typeof(EvasionEffect);
			case EffectType.Freeze:
				return typeof(FreezeEffect);
			case EffectType.FullTeamCombo:
				return typeof(FullTeamComboEffect);
			case EffectType.GoFirst:
				return typeof(GoFirstEffect);
			case EffectType.Heal:
				return typeof(HealEffect);
			case EffectType.LastGasp:
				return typeof(LastGaspEffect);
			case EffectType.Mark:
				return typeof(MarkEffect);
			case EffectType.ReflectDetrimentalEffects:
				return typeof(ReflectDetrimentalEffectsEffect);
			case EffectType.ReuseLastSkill:
				return typeof(ReuseLastSkillEffect);
			case EffectType.Revive:
				return typeof(ReviveEffect);
			case EffectType.ReviveBlock:
				return typeof(ReviveBlockEffect);
			case EffectType.Shield:
				return typeof(ShieldEffect);
			case EffectType.Silence:
				return typeof(SilenceEffect);
			case EffectType.SkillLockout:
				return typeof(SkillLockoutEffect);
			case EffectType.StealBuff:
				return typeof(StealBuffEffect);
			case EffectType.StealToken:
				return typeof(StealTokenEffect);
			case EffectType.Stun:
				return typeof(StunEffect);
			case EffectType.Tangle:
				return typeof(TangleEffect);
			case EffectType.Taunt:
				return typeof(TauntEffect);
			case EffectType.Threshold:
				return typeof(ThresholdEffect);
			case EffectType.TriggerOnStackCount:
				return typeof(TriggerOnStackCountEffect);
			case EffectType.TrueStrike:
				return typeof(TrueStrikeEffect);
			case EffectType.Utilize:
				return typeof(UtilizeEffect);
			case EffectType.UtilizeEffects:
				return typeof(UtilizeEffectsEffect);
			case EffectType.UtilizePercentHealthMissing:
				return typeof(UtilizePercentHealthMissingEffect);
			case EffectType.Wound:
				return typeof(WoundEffect);
			case EffectType.WyldShield:
				return typeof(WyldShieldEffect);
			default:
				return typeof(Effect);
		}
	}

	/// <summary>
	/// The unit the effect lands on.
	/// </summary>
	[JsonIgnore]
	public BattleCharacter applyTo
	{
		get { return m_OnCaster ? caster : target; }
	}

	[JsonIgnore]
	public GSEffectType effectType
	{
		get
		{
			if (!m_EffectTypeLooked)
			{
				m_EffectType = LookupEffectType();
				m_EffectTypeLooked = true;
			}
			return m_EffectType;
		}
	}

	[JsonIgnore]
	public bool isVisible
	{
		get
		{
			if (!m_IsVisible.HasValue)
			{
				m_IsVisible = effectType != null && !Core.Str.IsEmpty(effectType.iconImage);
			}
			return m_IsVisible.Value;
		}
		set { m_IsVisible = value; }
	}

	/// <summary>
	/// Effects without a duration (passives, pet bonuses) last the whole battle.
	/// </summary>
	[JsonIgnore]
	public bool isPermanent
	{
		get { return duration <= 0; }
	}

	[JsonIgnore]
	public bool isStealable
	{
		get { return effectType != null && effectType.isStealable; }
	}

	[JsonIgnore]
	public bool isDetrimental
	{
		get { return effectType != null ? effectType.isDetrimental : type == EffectType.Damage || type == EffectType.Debuff; }
	}

	/// <summary>
	/// Detrimental effects cast on the other team can be reflected.
	/// </summary>
	[JsonIgnore]
	public bool isReflectable
	{
		get { return isDetrimental && caster != null && target != null && caster != target && caster.isHeroTeam != target.isHeroTeam; }
	}

	/// <summary>
	/// False while the source skill's same-race requirement is not met.
	/// </summary>
	[JsonIgnore]
	public bool isEnabled
	{
		get
		{
			if (sourceSkill == null || sourceSkill.character == null || sourceSkill.character.battleCharacter == null)
			{
				return true;
			}
			return sourceSkill.isEnabled;
		}
	}

	/// <summary>
	/// True when setAmount holds the effect's amount (shields, flat stat changes).
	/// </summary>
	[JsonIgnore]
	public virtual bool storesAmount
	{
		get { return false; }
	}

	[JsonIgnore]
	public virtual bool rendersInactive
	{
		get { return false; }
	}

	/// <summary>
	/// True when the effect does not go on its target's effect list. A steal token acts only
	/// through the server and its ApplySpecial.
	/// </summary>
	[JsonIgnore]
	public virtual bool hasNoDirectEffect
	{
		get { return type == EffectType.StealToken; }
	}

	[JsonIgnore]
	public virtual bool preventsHealing
	{
		get { return false; }
	}

	/// <summary>
	/// True when the effect ends one hit group of an action controller.
	/// </summary>
	[JsonIgnore]
	public virtual bool countsAsActionControllerHit
	{
		get { return doesDirectDamage; }
	}

	/// <summary>
	/// The share of its amount that a lasting hp effect deals each turn (WaitForEndOfTurnAction);
	/// all of it by default.
	/// </summary>
	[JsonIgnore]
	protected virtual float durationFactor
	{
		get { return 1.0f; }
	}

	[JsonIgnore]
	public virtual string tooltipTitle
	{
		get { return effectType != null && effectType.localizedDisplayName != null ? effectType.localizedDisplayName : Core.Str.EMPTY; }
	}

	[JsonIgnore]
	public virtual string tooltipDescription
	{
		get { return effectType != null && effectType.localizedDescription != null ? effectType.localizedDescription : Core.Str.EMPTY; }
	}

	/// <summary>
	/// Built once: the next effect of the chain, or null.
	/// </summary>
	[JsonIgnore]
	public virtual Effect sequenceEffect
	{
		get
		{
			if (_sequenceEffect == null && sequenceStaticEffect != null)
			{
				_sequenceEffect = FromStaticEffect(sequenceStaticEffect, sourceSkill, caster, target, 1.0f);
				if (_sequenceEffect != null)
				{
					_sequenceEffect.m_ChainHead = m_ChainHead != null ? m_ChainHead : this;
					_sequenceEffect.m_OnCaster = m_OnCaster;
				}
			}
			return _sequenceEffect;
		}
	}

	/// <summary>
	/// This effect followed by its chain. A repeated row ends the chain.
	/// </summary>
	[JsonIgnore]
	public virtual List<Effect> sequence
	{
		get
		{
			if (_sequence == null)
			{
				_sequence = new List<Effect>() { this };
				for (Effect effect = sequenceEffect; effect != null; effect = effect.sequenceEffect)
				{
					if (_sequence.Any(x => x.id == effect.id))
					{
						break;
					}
					_sequence.Add(effect);
				}
			}
			return _sequence;
		}
	}

	/// <summary>
	/// The damage this effect alone would deal, for previews; 0 for other types.
	/// </summary>
	[JsonIgnore]
	public float damagePreviewWithoutSequence
	{
		get { return type == EffectType.Damage && caster != null && applyTo != null ? CalculateDamage(false) : 0f; }
	}

	protected virtual GSEffectType LookupEffectType()
	{
		GSEffectType row = !Core.Str.IsEmpty(typeID) && GSStaticData<GSEffectType>.IDExists(typeID) ? GSStaticData<GSEffectType>.ByID(typeID) : null;
		return row != null ? row : GSEffectType.FirstByType(type);
	}

	/// <summary>
	/// Rolls the chance once per hit; the rest of the chain takes the first effect's roll for the
	/// same hit. Hit -1 rolls afresh.
	/// </summary>
	public bool RollForChance(int hitNumber)
	{
		if (m_ChainHead != null)
		{
			return m_ChainHead.RollForChance(hitNumber);
		}
		if (chance >= 1f)
		{
			return true;
		}
		if (hitNumber < 0)
		{
			return UnityEngine.Random.Range(0f, 1f) < chance;
		}
		bool result;
		if (!m_Rolls.TryGetValue(hitNumber, out result))
		{
			result = UnityEngine.Random.Range(0f, 1f) < chance;
			m_Rolls[hitNumber] = result;
		}
		return result;
	}

	/// <summary>
	/// The amount from statSource: a stat of the caster or target times statSourceFraction, the
	/// fraction itself, the previous amount scaled, or the row's amount.
	/// </summary>
	protected float SourceAmount()
	{
		switch (statSource)
		{
			case StatType.none:
				return amount;
			case StatType.flatValue:
			case StatType.fractionValue:
				return statSourceFraction;
			case StatType.result:
				return previousAmount * statSourceFraction;
			default:
				BattleCharacter source = statSourceTarget == EffectTargetType.Caster ? caster : target;
				if (source == null || source.character == null)
				{
					return 0f;
				}
				return source.character.GetStatValue(statSource) * statSourceFraction + amount;
		}
	}

	/// <summary>
	/// Source amount times the caster's damage multiplier, scaled by race and affinity modifiers
	/// and the target's defense, and on a crit by the caster's crit damage.
	/// </summary>
	protected float CalculateDamage(bool rollCrit)
	{
		bool crit;
		return CalculateDamage(rollCrit, out crit);
	}

	protected float CalculateDamage(bool rollCrit, out bool crit)
	{
		crit = false;
		float damage = SourceAmount() * durationFactor * caster.character.damageMultiplier;
		breakdown = Core.Str.Build("source amount: ", damage.ToString(), "\n");
		float modifier = 1f + caster.RaceBonusAgainst(applyTo) + caster.AffinityBonusAgainst(applyTo)
			- applyTo.RaceDefenseAgainst(caster) - applyTo.AffinityDefenseAgainst(caster);
		damage *= Mathf.Max(0f, modifier);
		damage *= Mathf.Clamp01(1f - applyTo.character.Defense);
		breakdown += Core.Str.Build("after modifiers and defense: ", damage.ToString(), "\n");
		if (rollCrit && effectType != null && effectType.canCrit && !caster.tutorialCantCrit
			&& UnityEngine.Random.Range(0f, 1f) < caster.character.Crit)
		{
			crit = true;
			damage *= caster.character.CritDamage;
			breakdown += Core.Str.Build("crit: ", damage.ToString(), "\n");
		}
		return Mathf.Max(0f, damage);
	}

	/// <summary>
	/// Puts the effect on its target (unless it has no direct effect or the target is dead), then
	/// runs ApplySpecial. Damage, heal and revive override this.
	/// </summary>
	public virtual IEnumerator Apply(int hitNumber = -1)
	{
		if (applyTo == null || applyTo.character == null)
		{
			yield break;
		}

		if (!hasNoDirectEffect && !applyTo.character.isDead)
		{
			InitializeBuffOrDebuff();
			ApplyBuffOrDebuff(hitNumber);
			PassAmountOn(setAmount);
		}

		yield return ApplySpecial(hitNumber);
	}

	/// <summary>
	/// The next effect of the chain can scale from this one's result (statSource "result"),
	/// unless it already has an amount.
	/// </summary>
	protected void PassAmountOn(float result)
	{
		if (sequenceEffect != null && !(sequenceEffect.previousAmount > 0f))
		{
			sequenceEffect.previousAmount = result;
		}
	}

	/// <summary>
	/// Shields on the unit soak damage first, oldest first; a used-up shield is removed. Returns
	/// what is left.
	/// </summary>
	protected float AbsorbWithShields(float damage)
	{
		List<Effect> shields = applyTo.character.GetEffectsOfType(EffectType.Shield);
		shields.AddRange(applyTo.character.GetEffectsOfType(EffectType.WyldShield));
		foreach (Effect shield in shields)
		{
			if (damage <= 0f)
			{
				break;
			}
			float absorbed = Mathf.Min(shield.setAmount, damage);
			shield.setAmount -= absorbed;
			damage -= absorbed;
			breakdown += Core.Str.Build("shield absorbed: ", absorbed.ToString(), "\n");
			if (shield.setAmount <= 0f)
			{
				applyTo.character.RemoveEffect(shield);
			}
		}
		return damage;
	}

	/// <summary>
	/// Queues a number over the target for this hit.
	/// </summary>
	protected void PlayNumberText(string style, float value, int hitNumber)
	{
		if (applyTo.battleChar == null)
		{
			return;
		}
		BattleTextManager.QueueWorldText(applyTo.battleChar.GetFixedMidPoint(), style, Mathf.Round(value).ToString(), applyTo.GetBattleTextQueueID(hitNumber), hitNumber);
	}

	/// <summary>
	/// What the type does beyond the base application; nothing by default.
	/// </summary>
	public virtual IEnumerator ApplySpecial(int hitNumber = -1)
	{
		yield break;
	}

	/// <summary>
	/// Sets setAmount from the source (shields and flat stat changes).
	/// </summary>
	public virtual void InitializeBuffOrDebuff()
	{
		if (storesAmount)
		{
			setAmount = SourceAmount();
		}
	}

	/// <summary>
	/// Puts the effect on the target (stacking by its type row), restarts its duration and shows
	/// its text.
	/// </summary>
	protected virtual void ApplyBuffOrDebuff(int hitNumber)
	{
		durationRemaining = duration;
		applyTo.character.StackEffect(this);
		applyTo.SetValueUpdateRequired();
		PlayTextWhenApplied(null, hitNumber);
		if (effectType != null && !isPassive && effectType.isBeneficial && applyTo.battleChar != null)
		{
			applyTo.battleChar.TriggerAnimatorBuff();
		}
	}

	/// <summary>
	/// Queues the floating text (the type's text when none is given) over the target.
	/// </summary>
	protected virtual void PlayTextWhenApplied(string text = null, int hitNumber = -1)
	{
		if (text == null && effectType != null)
		{
			text = effectType.localizedApplyFloatingText != null ? effectType.localizedApplyFloatingText : effectType.applyFloatingText;
		}
		if (Core.Str.IsEmpty(text) || isPassive || applyTo.battleChar == null)
		{
			return;
		}
		BattleTextManager.QueueWorldText(applyTo.battleChar.GetFixedMidPoint(), "status", text, applyTo.GetBattleTextQueueID(hitNumber), hitNumber, effectType != null ? effectType.iconImage : null);
	}

	/// <summary>
	/// Called when an EffectProcessor queues the effect.
	/// </summary>
	public virtual void OnQueue()
	{
	}

	/// <summary>
	/// Called on every effect of a unit that takes damage; true when the effect reacted.
	/// </summary>
	public virtual bool OnDamageEffectApplied(BattleCharacter attacker, float damageAmount, int hitNumber)
	{
		return false;
	}

	public virtual void OnTurnStart(BattleCharacter activeCharacter)
	{
	}

	/// <summary>
	/// Removes the effect's FX after the delay.
	/// </summary>
	public virtual void CleanUp(float delay = 0f)
	{
		if (effectFXGameObject != null)
		{
			UnityEngine.Object.Destroy(effectFXGameObject, delay);
			effectFXGameObject = null;
		}
		m_AnimationStopped = true;
	}

	/// <summary>
	/// Previews the effect on its target; damage, heal, revive and shield override this.
	/// </summary>
	public virtual void PreviewEffect(List<BattleCharacter> possibleTargets, BattleCharacter primaryTarget)
	{
		if (applyTo == null || applyTo.character == null || hasNoDirectEffect)
		{
			return;
		}
		isPreview = true;
		InitializeBuffOrDebuff();
		applyTo.character.AddPreviewEffect(this);
	}

	/// <summary>
	/// A lasting effect on hp acts at the end of each of its unit's turns, its amount spread over
	/// its duration (durationFactor): damage when detrimental, else a heal. Returns the seconds to
	/// wait for it to show.
	/// </summary>
	public virtual float WaitForEndOfTurnAction(BattleCharacter activeCharacter)
	{
		if (statAffected != StatType.hp || isPermanent || activeCharacter != applyTo || applyTo.character.isDead)
		{
			return 0f;
		}

		if (isDetrimental)
		{
			float damage = AbsorbWithShields(CalculateDamage(false));
			applyTo.ApplyDamage(caster, damage, true, breakdown);
			PlayNumberText("damage", damage, -1);
		}
		else if (!applyTo.character.HasEffectWhere(x => x.preventsHealing))
		{
			float heal = SourceAmount() * durationFactor;
			applyTo.ApplyHeal(heal, true, Core.Str.Build("heal over time: ", heal.ToString(), "\n"));
			PlayNumberText("heal", heal, -1);
		}
		BattleTextManager.TriggerQueue(applyTo.GetBattleTextQueueID(-1));
		return 0.5f;
	}

	/// <summary>
	/// Seconds to wait for the effect's reaction to an attack; none by default.
	/// </summary>
	public virtual float WaitForAttackedAction(BattleCharacter attacker, Skill skill, bool firstStack)
	{
		return 0f;
	}

	public virtual bool ShouldBeRemoved()
	{
		return !isPermanent && durationRemaining <= 0;
	}

	/// <summary>
	/// True for the skills that the effect locks (SkillLockoutEffect); none by default.
	/// </summary>
	public virtual bool LocksSkill(Skill skill)
	{
		return false;
	}

	/// <summary>
	/// Shows the type's FX on the target; with temporaryHide it is removed after its lifetime.
	/// </summary>
	public IEnumerator PlayInAnimation(bool temporaryHide)
	{
		m_AnimationStopped = false;
		if (effectType == null || Core.Str.IsEmpty(effectType.prefab) || applyTo == null)
		{
			yield break;
		}

		GameObject prefab = DMBundleUtil.LoadAsset<GameObject>(effectType.prefab);
		if (prefab == null || m_AnimationStopped)
		{
			yield break;
		}

		GameObject fx = (GameObject)UnityEngine.Object.Instantiate(prefab);
		Transform parent = effectType.prefabPosition == GSEffectType.PrefabPosition.Transform || applyTo.battleChar == null
			? applyTo.transform : applyTo.battleChar.midMarker;
		fx.transform.SetParent(parent, false);
		if (temporaryHide)
		{
			UnityEngine.Object.Destroy(fx, GameUtil.CalculateEffectLifetime(fx));
		}
		else
		{
			if (effectFXGameObject != null)
			{
				UnityEngine.Object.Destroy(effectFXGameObject);
			}
			effectFXGameObject = fx;
		}
	}

	/// <summary>
	/// Stops a pending in-animation and removes the FX it left.
	/// </summary>
	public void StopInAnimation()
	{
		m_AnimationStopped = true;
		if (effectFXGameObject != null)
		{
			UnityEngine.Object.Destroy(effectFXGameObject);
			effectFXGameObject = null;
		}
	}
}
