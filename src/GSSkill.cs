using System;
using System.Collections.Generic;
using System.Linq;

///<summary>
/// GSSkill database definition
///</summary>
[Serializable]
public class GSSkill : GSStaticData<GSSkill>
{
	public string skillID;
	public string displayName;
	public string localizedDisplayName;
	public string upgradeDescription; //unlocalized upgrade
	public string localizedUpgradeDescription;
	public int awakenLevel;
	public int cooldown; 
	public int numTargets; //number of unit this skill acts upon.  value of 1 is normal (target by cursor), more than one indicates AOE.
	public SkillTargetType targetType; 
	public bool isPassive; 
	public int sameRaceRequired;
	public string effect1;
	public float fraction1; // determines whether this skill should activate based on the probability equation. 
	public string effect2;
	public float fraction2; // determines whether this skill should activate based on the probability equation.
	public string effect3;
	public float fraction3; // determines whether this skill should activate based on the probability equation.
	public string casterEffect1; 
	public float casterFraction1;
	public string sequenceID; 
	public string img; //image name for ui
	public string description;
	public string localizedDescription;
	public string controller; //class to cast into, chooses heavy sword, archer bow, light sword etc
	public bool aiUsable = false;

	/// <summary>
	/// Cache lists of static effects contained in this skill.
	/// We'll cache the lists (references to the GSEffects), but individual instances of the effects
	///  are not cached and retrieved from _data.
	///</summary>
	[Newtonsoft.Json.JsonIgnore]
	private List<GSEffect> _staticEffects;
	
	[Newtonsoft.Json.JsonIgnore]
    private GSEffect _staticCasterEffect;

	[Newtonsoft.Json.JsonIgnore]
	private List<GSEffect> _staticEffectsWithSequences;
	
	/// <summary>
	/// Several records can share one skillID, so each maps to a list of record ids. Null means not
	/// built yet.
	/// </summary>
	private static Dictionary<string, List<string>> idsBySkillID = null;

	public GSSkill(){}
	
	/// <summary>
	/// Records with a null skillID are left out of the index.
	/// </summary>
	public static void init()
	{
		idsBySkillID = new Dictionary<string, List<string>>(data.Count);
		
		foreach (GSSkill item in GSStaticData<GSSkill>.data.Values)
		{
			if (item.skillID == null)
			{
				UnityEngine.Debug.LogError("skillID for " + item.id + " is null.  Skipping.");
				continue;
			}
			
			if (!idsBySkillID.ContainsKey(item.skillID))
			{
				idsBySkillID[item.skillID] = new List<string>();
			}
			
			idsBySkillID[item.skillID].Add(item.id);
		}
	}

	/// <summary>
	/// Returns null for an unknown skillID and a list otherwise. A null skillID makes the
	/// ContainsKey call throw.
	/// </summary>
	public static List<GSSkill> BySkillID(string skillID, bool overridden)
	{
		if (idsBySkillID == null)
		{
			init();
		}
		
		if (idsBySkillID.ContainsKey(skillID))
		{
			var itemList = new List<GSSkill>();
			if(idsBySkillID[skillID] != null)
			{
				for (int idInd = 0; idInd < idsBySkillID[skillID].Count; idInd++)
				{
					itemList.Add(GSStaticData<GSSkill>.ByID(idsBySkillID[skillID][idInd]));
				}
			}
			return itemList;
		}
		
		return null;
	}

	/// <summary>
	/// Cache static effects
	/// </summary>
	public void CacheStaticEffects()
	{
		// Only null skips a slot. An empty effect id is still looked up. List order follows slots
		// 1 to 3.
		var effectCount = (effect1 != null ? 1 : 0) + (effect2 != null ? 1 : 0) + (effect3 != null ? 1 : 0);
		_staticEffects = new List<GSEffect>(effectCount);
		
		if (effect1 != null)
		{
			_staticEffects.Add(GSStaticData<GSEffect>.ByID(effect1));
		}
		if (effect2 != null)
		{
			_staticEffects.Add(GSStaticData<GSEffect>.ByID(effect2));
		}
		if (effect3 != null)
		{
			_staticEffects.Add(GSStaticData<GSEffect>.ByID(effect3));
		}
	}
	
	/// <summary>
	/// Returns a cached list of static effects
	///</summary>
	[Newtonsoft.Json.JsonIgnore]
	public List<GSEffect> staticEffects
	{
		get
		{
			// Built once and kept until ClearCache.
			if (_staticEffects == null)
			{
				CacheStaticEffects();
			}
			return _staticEffects;
		}
	}

	/// <summary>
	/// Returns the caster's cached effect
	///</summary>
	[Newtonsoft.Json.JsonIgnore]
	public GSEffect staticCasterEffect
	{
		get
		{
			// When the lookup gives null, it is retried on each access.
			if (_staticCasterEffect == null && !Core.Str.IsEmpty(casterEffect1))
			{
				_staticCasterEffect = GSStaticData<GSEffect>.ByID(casterEffect1);
			}
			return _staticCasterEffect;
		}
	}
	
	/// <summary>
	/// Find all possible static effects, returning all possibilities in one list.
    /// This currently ignores probabilities (meaning that the return list will contain all of the effects, regardless of whether or not they were to actually 
    /// be helpful in an actual game).
    /// Note that this does dig into static sequences.
	///</summary>
	public List<GSEffect> FindAllPossibleStaticEffects()
	{
        // preallocate a large list
        var fullList = new List<GSEffect>(10);

        // Caster effect results come first, then each slot in order. 10 is only the initial
        // capacity.
        if (staticCasterEffect != null)
        {
            fullList.AddRange(staticCasterEffect.FindAllPossibleStaticEffects());
        }

        for (int i = 0; i < staticEffects.Count; ++i)
        {
            fullList.AddRange(staticEffects[i].FindAllPossibleStaticEffects());
        }

        return fullList;
	}

	///<summary>
	/// Retreives any static sequence
	///</summary>
	[Newtonsoft.Json.JsonIgnore]
	public virtual GSSkill sequenceStaticSkill
	{
		get
		{
			// Not cached. Every access looks the skill up again.
			return sequenceID != null ? GSStaticData<GSSkill>.ByID(sequenceID) : null;
		}
	}
	
	///<summary>
	/// CUSTOM: Is this charged in one way or another?
	///</summary>
	[Newtonsoft.Json.JsonIgnore]
	public bool isChargedIn
	{
		get
		{
			// Looks only one level deep: the effect and its staticSequence entries.
			if (this.staticCasterEffect != null)
			{
				if (this.staticCasterEffect.type == EffectType.ChargeUp ||
				this.staticCasterEffect.staticSequence.Any(y => y.type == EffectType.ChargeUp))
				{
					return true;
				}
			}
			
			return staticEffects.Any(x => x.type == EffectType.ChargeUp ||
			                         x.staticSequence.Any(y => y.type == EffectType.ChargeUp));
		}
	}

	///<summary>
	/// CUSTOM: Does this do direct damage?
	///</summary>
	[Newtonsoft.Json.JsonIgnore]
	public bool doesDirectDamage
	{
		get
		{
			if (this.staticCasterEffect != null)
			{
				if (this.staticCasterEffect.doesDirectDamage ||
				this.staticCasterEffect.staticSequence.Any(y => y.doesDirectDamage))
				{
					return true;
				}

			}
			
			return staticEffects.Any(x => x.doesDirectDamage ||
			                         x.staticSequence.Any(y => y.doesDirectDamage));
		}
	}
	
	///<summary>
	/// CUSTOM: Does this do indirect damage?
	///</summary>
	[Newtonsoft.Json.JsonIgnore]
	public bool doesIndirectDamage
	{
		get
		{
			if (this.staticCasterEffect != null)
			{
				if (this.staticCasterEffect.doesIndirectDamage ||
				this.staticCasterEffect.staticSequence.Any(y => y.doesIndirectDamage))
				{
					return true;
				}

				for (int i = 0; i < staticCasterEffect.staticSequence.Count; ++i)
				{
					if (this.staticCasterEffect.staticSequence[i].doesIndirectDamage)
					{
						return true;
					}
				}
			}

			for (int i = 0; i < staticEffects.Count; ++i)
			{
				if (this.staticEffects[i].doesIndirectDamage)
				{
					return true;
				}
				
				for (int j = 0; j < staticEffects[i].staticSequence.Count; ++j)
				{
					if (this.staticEffects[i].staticSequence[j].doesIndirectDamage)
					{
						return true;
					}
				}
			}

			return false;
		}
	}
	
	///<summary>
	/// CUSTOM: Does this are effect multiple targets?
	///</summary>
	[Newtonsoft.Json.JsonIgnore]
	public bool isAOE
	{
		get
		{
			// Any value other than 1 counts, including 0.
			return numTargets != 1;
		}
	}
	
	/// <summary>
	/// A list of all static effects, including the effects contained in sequences (and held in the staticEffects list).
	/// This list is not guaranteed to be unique, e.g. sequences could share effects.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public List<GSEffect> staticEffectsWithSequences
	{
		// Holds only the staticSequence entries of each slot effect. The slot effects themselves
		// and the caster effect are not added.
		get
		{
			if (_staticEffectsWithSequences == null)
			{
				_staticEffectsWithSequences = new List<GSEffect>();
				
				for (int i = 0; i < staticEffects.Count; i++)
				{
					_staticEffectsWithSequences.AddRange(staticEffects[i].staticSequence);
				}
			}
			
			return _staticEffectsWithSequences;
		}
	}

	/// <summary>
	/// Drops only the shared skillID index. Per-skill effect caches need ClearCache.
	/// </summary>
	protected override void OnClearStaticCache()
	{
		idsBySkillID = null;
	}

	/// <summary>
	/// Clear cached effects
	/// </summary>
	public virtual void ClearCache()
	{
		_staticEffects = null;
		_staticCasterEffect = null;
		_staticEffectsWithSequences = null;
	}

	/// <summary>
	/// A localized field is left as loaded when its source text is empty.
	/// </summary>
	public override void PostRuntimeFill()
	{
		if (!Core.Str.IsEmpty(displayName))
		{
			localizedDisplayName = LocUtil.Localize(displayName);
		}
		if (!Core.Str.IsEmpty (upgradeDescription))
		{
			localizedUpgradeDescription = LocUtil.Localize(upgradeDescription);
		}
		if (!Core.Str.IsEmpty(description))
		{
			localizedDescription = LocUtil.Localize(description);
		}
	}
}
