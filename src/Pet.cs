/*
 * Represents a player-owned pet: static pet data copied into an instance that adds a level, an
 * owning unit, up to three stat slots and equip state. Stat amounts come from configurable power
 * curves read through GSProperties. Each amount is the level's power scaled by the slot's share of
 * its rarity's total fraction, then by a per-stat weight. Upgrade cost and sell price come from a
 * cumulative upgrade curve and are cached against the level they were computed for. The passive
 * skill is cached against unitID, and ClearCache resets all of these markers so the next read
 * recomputes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ServerObjects;
using Newtonsoft.Json;
using I2.Loc;

[System.Serializable]
public class Pet : GSPet
{
	public static readonly int MAX_PET_LEVEL = 60;
	public int petID;
	public int unitID;
	public int level;
	public PetStatType primaryStat;
	public PetStatType secondaryStat;
	public PetStatType tertiaryStat;
	public int timesEquipped;
	public bool active;

	/// <summary>
	/// Filled only by FromStatic, with one entry per non-None stat in primary, secondary, tertiary
	/// order; it is not written to or read from JSON.
	/// </summary>
	[JsonIgnore] public List<Stat> stats = new List<Stat>();

	/// <summary>
	/// Each cached value is paired with the level it was computed for; a level mismatch makes the
	/// getter recompute.
	/// </summary>
	private int _upgradeCostCachedForLevel;
	private int _upgradeCost = -1;
	private int _sellPriceCachedForLevel;
	private int _sellPrice = -1;

	/// <summary>
	/// One stat slot of a pet. It keeps a reference to the pet so its amounts follow the pet's
	/// current level and rarity.
	/// </summary>
	public class Stat
	{
		private Pet pet;
		public PetStatSlot slot;
		public PetStatType type;

		static private readonly List<PetStatType> percentStats = new List<PetStatType>() { PetStatType.Crit, PetStatType.CritDamage, PetStatType.Defense };

		public Stat(Pet pet, PetStatSlot slot, PetStatType type)
		{
			this.pet = pet;
			this.slot = slot;
			this.type = type;
		}

		public string icon { get { return GSPet.iconForStatType(type); } }
		public float amount
		{
			get
			{
				// The slot share is this slot's fraction divided by the rarity's total. For
				// example, a fraction of 0.5 with a total of 1.0 gives half the level's power
				// before the stat weight is applied.
				float rarityFraction = GSProperties.ByIdAsFloat("pet power fraction " + pet.rarity.ToLower()  + " " + slot.ToString().ToLower());
				float totalRarityFraction = GSPet.powerFractionTotalForRarity(pet.rarity);
				float power = powerForLevelAndRarity(pet.level, pet.rarity) * rarityFraction / totalRarityFraction;
				return amountForPower(power);
			}
		}

		public float maxAmount
		{
			get { 
				float rarityFraction = GSProperties.ByIdAsFloat("pet power fraction " + pet.rarity.ToLower()  + " " + slot.ToString().ToLower()); 
				float totalRarityFraction = GSPet.powerFractionTotalForRarity(pet.rarity);
				return amountForPower(powerForLevelAndRarity(MAX_PET_LEVEL, pet.rarity) * rarityFraction / totalRarityFraction); 
			}
		}

		/// <summary>
		/// Always uses the legendary primary slot at max level, whatever this pet's rarity or slot
		/// is, but the stat weight still comes from this stat's type.
		/// </summary>
		public float maxAmountForLegendaryPrimary
		{
			get
			{
				float rarityFraction = GSProperties.ByIdAsFloat("pet power fraction legendary primary");
				float totalRarityFraction = GSPet.powerFractionTotalForRarity("legendary");
				return amountForPower(powerForLevelAndRarity(MAX_PET_LEVEL, "legendary") * rarityFraction / totalRarityFraction);
			}
		}

		public float powerFractionForSlot { get { return GSProperties.ByIdAsFloat("pet power fraction " + pet.rarity.ToLower()  + " " + slot.ToString().ToLower()); } }
		public float powerFractionForPrimary { get { return GSProperties.ByIdAsFloat("pet power fraction " + pet.rarity.ToLower() + " primary"); } }

		/// <summary>
		/// Converts raw power into the stat's own units. Attack and Skill use power unchanged, the
		/// others multiply it by a named weight, and an unknown type logs an error and yields 0.
		/// </summary>
		public float amountForPower(float power)
		{
			float result = 0f;
			switch (type)
			{
				case PetStatType.Attack: result = power; break;
				case PetStatType.Crit: result = power * GSProperties.ByIdAsFloat("crit weight"); break;
				case PetStatType.CritDamage: result = power * GSProperties.ByIdAsFloat("crit damage weight"); break;
				case PetStatType.Defense: result = power * GSProperties.ByIdAsFloat("defense weight"); break;
				case PetStatType.Health: result = power * GSProperties.ByIdAsFloat("hp weight"); break;
				case PetStatType.Skill: result = power; break;
				case PetStatType.Speed: result = power * GSProperties.ByIdAsFloat("speed weight"); break;
				default: Debug.LogError("Unimplemented pet stat type: " + type.ToString()); break;
			}
			return result;
		}

		static public float powerForLevelAndRarity(int level, string rarity)
		{
			rarity = rarity.ToLower();
			float exponent = GSProperties.ByIdAsFloat("power graph " + rarity + " exponent");
			float scale = GSProperties.ByIdAsFloat("power graph " + rarity + " scale");
			float offset = GSProperties.ByIdAsFloat("power graph " + rarity + " offset");
			float petFraction = GSProperties.ByIdAsFloat("power distribution pet fraction");
			// Maps levels 1 to MAX_PET_LEVEL onto 0 to 1, then raises the floor so level 1 starts
			// at startFraction. With startFraction 0.2, level 30 gives 29/59, about 0.49, which
			// becomes 0.2 + 0.49 * 0.8, about 0.59; level 60 gives 1.
			float levelFraction = (float)(level - 1) / (float)(MAX_PET_LEVEL - 1);
			float startFraction = GSProperties.ByIdAsFloat("pet power start fraction");
			levelFraction = startFraction + (levelFraction * (1f - startFraction));
			// The curve value is multiplied by the share of total power that goes to pets.
			return (Mathf.Pow(levelFraction, exponent) * scale + offset) * petFraction;
		}

		public StatType statTypeForPetStatType
		{
			get
			{
				switch (type)
				{
					case PetStatType.Attack: return StatType.attackPower;
					case PetStatType.Crit: return StatType.crit;
					case PetStatType.CritDamage: return StatType.critDamage;
					case PetStatType.Defense: return StatType.defense;
					case PetStatType.Health: return StatType.maxHp;
					case PetStatType.Skill: return StatType.skillPower;
					case PetStatType.Speed: return StatType.speed;
					default: return StatType.none;
				}
			}
		}

		public string tooltipIDForPetStatType
		{
			get
			{
				switch (type)
				{
					case PetStatType.Attack: return "StatAttack";
					case PetStatType.Crit: return "StatCrit";
					case PetStatType.CritDamage: return "StatCritDamage";
					case PetStatType.Defense: return "StatDefense";
					case PetStatType.Health: return "StatHP";
					case PetStatType.Skill: return "StatSkill";
					case PetStatType.Speed: return "StatSpeed";
					default: return null;
				}
			}
		}

		/// <summary>
		/// Crit, CritDamage and Defense count as percentage stats.
		/// </summary>
		public bool isPercent { get { return percentStats.Contains(type); } }

		public string statBarName
		{
			get
			{
				switch (type)
				{
					case PetStatType.Attack:		return ScriptLocalization.TXT_SCRIPTS_PetStatName_Attack;
					case PetStatType.Crit:		    return ScriptLocalization.TXT_SCRIPTS_PetStatName_Crit;
					case PetStatType.CritDamage:	return ScriptLocalization.TXT_SCRIPTS_PetStatName_CritDamage;
					case PetStatType.Defense:		return ScriptLocalization.TXT_SCRIPTS_PetStatName_Defense;
					case PetStatType.Health:        return ScriptLocalization.TXT_SCRIPTS_PetStatName_Health;
					case PetStatType.Skill:         return ScriptLocalization.TXT_SCRIPTS_PetStatName_Skill;
					case PetStatType.Speed:         return ScriptLocalization.TXT_SCRIPTS_PetStatName_Speed;
					default: return null;
				}
			}
		}
	}

	/// <summary>
	/// Cumulative upgrade total needed to reach a level. At MAX_PET_LEVEL it equals scale exactly,
	/// because the curve term is scaled by scale minus the linear offset total, and the linear term
	/// adds that total back. At level 1 it is 0 when the exponent is positive.
	/// </summary>
	public static float upgradeTotalForLevelAndRarity(int level, string rarity)
    {
		rarity = rarity.ToLower();
		float exponent = GSProperties.ByIdAsFloat("pet upgrade " + rarity + " exponent");
		float scale = GSProperties.ByIdAsFloat("pet upgrade " + rarity + " scale");
		float offset = GSProperties.ByIdAsFloat("pet upgrade " + rarity + " offset");
		return Mathf.Pow((float)(level - 1) / (float)(MAX_PET_LEVEL - 1), exponent) * (scale - (offset * (MAX_PET_LEVEL - 1))) + (offset * (level - 1));
	}

	[JsonIgnore]
	public int upgradeCost
	{
		get
		{
			if (level != _upgradeCostCachedForLevel)
			{
				_upgradeCostCachedForLevel = level;
                // The cost of one upgrade is the difference between the cumulative totals at
                // level+1 and at level, rounded to an int.
                float totalLabor = upgradeTotalForLevelAndRarity(level + 1, rarity);
                float currentLabor = upgradeTotalForLevelAndRarity(level, rarity);
                _upgradeCost = Mathf.RoundToInt(totalLabor - currentLabor);                
            }
			return _upgradeCost;
		}
	}

	public bool canUpgrade
	{
		get
		{
			// Returns false when the owning unit is not in the user's roster. Otherwise the pet
			// may level only below both the cap and its unit's level, and only if the user has
			// enough coins for upgradeCost.
			if (!BlitzHelper.currentUser.units.ContainsKey(unitID))
				return false;
			return (level < MAX_PET_LEVEL) && 
                   (level < BlitzHelper.currentUser.units[unitID].level) && 
                   BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, upgradeCost, false);
		}
	}

	public float sellPrice
	{
		get
		{
			if (level != _sellPriceCachedForLevel)
			{
				_sellPriceCachedForLevel = level;
				// The sell price is a fraction of the cumulative upgrade total plus a rarity
				// offset. The offset shrinks linearly from full at level 1 to zero at
				// MAX_PET_LEVEL.
				float totalLabor = upgradeTotalForLevelAndRarity(level, rarity);
				float sellFraction = GSProperties.ByIdAsFloat("pet sell upgrade total fraction");
				float offset = GSProperties.ByIdAsFloat("pet sell " + rarity.ToLower() + " offset");
				_sellPrice = Mathf.RoundToInt(totalLabor * sellFraction + offset - (float)(level - 1) / (float)(MAX_PET_LEVEL - 1) * offset);
			}
			return _sellPrice;
		}
	}

	static public Pet FromStatic(GSPet staticPet, int petID, int unitID, PetStatType primaryStat, PetStatType secondaryStat, PetStatType tertiaryStat, int level = 1, int timesEquipped = 0, bool active = false)
	{
        // A JSON round-trip copies the static fields into a new Pet. The stats list comes back
        // empty because it is excluded from JSON, and it is rebuilt below.
        var staticPetJson = JsonConvert.SerializeObject(staticPet);
        Pet pet = JsonConvert.DeserializeObject<Pet>(staticPetJson);
        pet.petID = petID;
		pet.unitID = unitID;
		pet.level = level;
		pet.timesEquipped = timesEquipped;
		pet.primaryStat = primaryStat;
		pet.secondaryStat = secondaryStat;
		pet.tertiaryStat = tertiaryStat;
		pet.active = active;
		if (primaryStat != PetStatType.None)
			pet.stats.Add(new Stat(pet, PetStatSlot.Primary, primaryStat));
		if (secondaryStat != PetStatType.None)
			pet.stats.Add(new Stat(pet, PetStatSlot.Secondary, secondaryStat));
		if (tertiaryStat != PetStatType.None)
			pet.stats.Add(new Stat(pet, PetStatSlot.Tertiary, tertiaryStat));
		return pet;
	}

	static public Pet FromServer(Pet pet)
	{
		// Rebuilds a server-sent pet from the static definition matching its id, keeping the pet's
		// own fields. Returns null if no static entry has that id.
		GSPet staticPet = GSStaticData<GSPet>.ByID(pet.id);
		if (staticPet != null)
			return FromStatic(staticPet, pet.petID, pet.unitID, pet.primaryStat, pet.secondaryStat, pet.tertiaryStat, pet.level, pet.timesEquipped, pet.active);
		return null;
	}

	[JsonIgnore]
	public Character equippedTo
	{
		get
		{
			// Lookup order: a unitID of 0 means unequipped, then the user's own units are checked,
			// then battle enemies, then potential opponents.
			if (unitID == 0)
				return null;
			if (BlitzHelper.currentUser.units.ContainsKey(unitID))
				return BlitzHelper.currentUser.units[unitID];
			if (BattleInitData.enemies != null)
			{
				var otherCharacter = BattleInitData.enemies.SelectMany(x => x).FirstOrDefault(x => x.unitID == unitID);
				if (otherCharacter != null)
					return otherCharacter;
			}
			// The battle started and the enemy attacker does not have your custom pet loadout, in which case we don't know what unit the pet was equipped to.
			if (BattleInitData.potentialOpponentsData != null)
			{
				foreach (var oppData in BattleInitData.potentialOpponentsData)
				{
					// A match here means the unit belongs to an opponent roster, so null is
					// returned without logging an error.
					if (oppData.units.Values.Any(x => x.unitID == unitID))
						return null;
				}
			}
			Debug.LogError("Pet " + name + " is equipped to unit ID " + unitID + ", which you don't have and isn't in the battle.");
			return null;
		}
	}

	private int _skillCacheForUnitID = -1;
	private Skill _skill;
	public Skill passiveSkill
	{
		get
		{
			// The skill is rebuilt only when unitID changes or after ClearCache. A null equippedTo
			// caches null until one of those happens.
			if (_skillCacheForUnitID != unitID)
			{
				_skillCacheForUnitID = unitID;
				if (equippedTo == null)
					_skill = null;
				else
					_skill = Skill.FromStaticSkill(staticSkill, equippedTo, -1);
			}
			return _skill;
		}
	}

	/// <summary>
	/// The pet's total power at its current level, before any slot split or stat weight.
	/// </summary>
	public float displayPower { get { return Stat.powerForLevelAndRarity(level, rarity); } }

	public void ClearCache()
	{
		// Resetting the level markers to 0 and the unit marker to -1 makes the next read of
		// upgradeCost, sellPrice or passiveSkill recompute.
		_upgradeCostCachedForLevel = 0;
		_sellPriceCachedForLevel = 0;
		_skillCacheForUnitID = -1;
	}
}
