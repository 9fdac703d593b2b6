using System;
using System.Collections.Generic;
using Newtonsoft.Json;

///<summary>
/// GSEffect database definition: one static effect row. Effect copies it for battle.
///</summary>
[Serializable]
public class GSEffect : GSStaticData<GSEffect>
{
	public EffectType type;
	/// <summary>
	/// Id of the GSEffectType row that shows this effect (icon, FX, texts, stacking).
	/// </summary>
	public string typeID;
	public StatType statSource;
	public EffectTargetType statSourceTarget;
	public float statSourceFraction;
	public StatType statAffected;
	public float amount;
	public int duration;
	/// <summary>
	/// Follow-up effect row: applied on hit (Tangle) or when a threshold is met (Threshold).
	/// </summary>
	public string effectID;
	/// <summary>
	/// Race or affinity that a race/affinity stat change is about.
	/// </summary>
	public string property;
	public int stacksRequired;
	/// <summary>
	/// The effect type this effect counts or resists (UtilizeEffects counts the target's effects
	/// of this type).
	/// </summary>
	public EffectType resistanceType;
	/// <summary>
	/// Next effect row of the chain, applied after this one.
	/// </summary>
	public string sequenceID;

	[JsonIgnore]
	private List<GSEffect> _staticSequence;

	/// <summary>
	/// The row that sequenceID names, or null.
	/// </summary>
	[JsonIgnore]
	public GSEffect sequenceStaticEffect
	{
		get { return !Core.Str.IsEmpty(sequenceID) ? ByID(sequenceID) : null; }
	}

	/// <summary>
	/// The chained rows after this one, following sequenceID links (this row not included). A
	/// repeated row ends the chain.
	/// </summary>
	[JsonIgnore]
	public List<GSEffect> staticSequence
	{
		get
		{
			if (_staticSequence == null)
			{
				_staticSequence = new List<GSEffect>();
				for (GSEffect cur = sequenceStaticEffect; cur != null && cur != this && !_staticSequence.Contains(cur); cur = cur.sequenceStaticEffect)
				{
					_staticSequence.Add(cur);
				}
			}
			return _staticSequence;
		}
	}

	[JsonIgnore]
	public bool doesDirectDamage
	{
		get { return type == EffectType.Damage; }
	}

	/// <summary>
	/// True when the effect deals damage through its follow-up row rather than by itself.
	/// </summary>
	[JsonIgnore]
	public bool doesIndirectDamage
	{
		get
		{
			GSEffect followUp = !Core.Str.IsEmpty(effectID) ? ByID(effectID) : null;
			return followUp != null && followUp != this && followUp.doesDirectDamage;
		}
	}

	/// <summary>
	/// This row, its chain and the follow-up rows named by effectID, each once.
	/// </summary>
	public List<GSEffect> FindAllPossibleStaticEffects()
	{
		List<GSEffect> all = new List<GSEffect>();
		Stack<GSEffect> open = new Stack<GSEffect>();
		open.Push(this);
		while (open.Count > 0)
		{
			GSEffect cur = open.Pop();
			if (cur == null || all.Contains(cur))
			{
				continue;
			}
			all.Add(cur);
			open.Push(cur.sequenceStaticEffect);
			if (!Core.Str.IsEmpty(cur.effectID))
			{
				open.Push(ByID(cur.effectID));
			}
		}
		return all;
	}
}
