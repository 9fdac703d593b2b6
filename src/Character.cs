using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using Core;
using DB;


using UnityEngine;

using Newtonsoft.Json;

/// <summary>
/// Instance data for a character that is playable in battle and user-owned
///
/// Static data for character is in "GSCharacter.cs"
/// </summary>
public class Character : GSCharacter
{
	// Copy constructor.
	public static Character FromCharacter(GSCharacter character, int exp, int rank,
		int unitID = -1, Dictionary<int, int> unitKeys = null,
		float currentHp = -1, BossType bossType = BossType.NotBoss, int entersOnWave = 0)
	{
		// A JSON round trip produces a copy that shares no serialized reference with the static
		// character. Members marked JsonIgnore or not serialized are rebuilt below.
		string cJson = Newtonsoft.Json.JsonConvert.SerializeObject(character);
		Character copy = Newtonsoft.Json.JsonConvert.DeserializeObject<Character>(cJson);
		// make sure the copy doesn't have null data
		copy.localizedRace = character.localizedRace;
		copy.experience = exp;
		copy.rank = rank;
		// need this since it gets serialized out
		copy.unitKeys = unitKeys != null ? unitKeys : new Dictionary<int, int>();
		copy.bossType = bossType;
		copy.entersOnWave = entersOnWave;
		// Characters without a real unit ID get a descending negative ID from a static counter.
		copy.unitID = unitID >= 0 ? unitID : _tempUnitIDs--;
		// Once the counter reaches int.MinValue it wraps back to -1.
		if (_tempUnitIDs <= int.MinValue) {
			// highly improbable, but this could theoretically overflow.
			_tempUnitIDs = -1;
		}

		// added not serialized bits, (and maybe eventually a pooling system)
		copy.effects = new List<Effect>();
		// The hash must be set after effects exists and before maxHP is read below, because every
		// stat cache compares against it.
		copy.effectsHash = copy.GetEffectsHash();
		// A negative currentHp means "start at full health". A passed value is rounded to whole
		// hp. Zero is kept, so the copy starts dead.
		copy.hp = currentHp >= 0f ? Mathf.Round(currentHp) : copy.maxHP;

		// These static events reach the copy only through a weak reference, so the copy can be
		// collected and its finalizer unsubscribes them. Each handler only marks the pet cache
		// stale so activePet searches again.
		WeakReference<Character> weakCopy = new WeakReference<Character>(copy);
		copy._onPetsUpdated = (pets, source) => { Character c; if (weakCopy.TryGetTarget(out c)) c.PetsUpdated(pets, source); };
		copy._onPetActivated = (pet, source) => { Character c; if (weakCopy.TryGetTarget(out c)) c.PetActivated(pet, source); };
		PetManager.OnAnyUpdate += copy._onPetsUpdated;
		PetManager.OnPetActivated += copy._onPetActivated;

		return copy;
	}

	// spaceless copy from existing, not deepcopy of id so it'll get stats later
	public Character CreateCleanDuplicate()
	{
		// Passing maxHP as currentHp starts the duplicate at full health for the source's current
		// max, not at the source's current hp.
		Character dupe = Character.FromCharacter(GSStaticData<GSCharacter>.ByID(this.id), experience, rank,
			unitID, unitKeys, maxHP, bossType, entersOnWave);
		return dupe;
	}

	public void SetExperience(int experience)
	{
		this.experience = experience;
		// -1 means no pending display value, so displayExp falls back to the real experience.
		this.displayExperience = -1; // there is no new display level yet
	}

	public int GetExperience()
	{
		return experience;
	}

	/// <summary>
	/// Static Fields
	/// </summary>

	public static readonly int TEMP_UNIT_ID = -1;
	private static int _tempUnitIDs = -1;

	/// <summary>
	/// Bosses stuff
	/// </summary>
	public BossType bossType { get; protected set; } = BossType.NotBoss;
	public float aiOverride = -1f; // if >= 0 replace ai speed value of prefabs in Stage 4 Endless mode


	/// <summary>
	/// Saved fields
	/// </summary>

	public int unitID { get; set; } = TEMP_UNIT_ID; // correlates with list in PlayerProfile

	public int rank;

	public float hp;

	public float powerOverride = 0;

	public bool useSkillsInSequence = false;

	public float baseDamageMultiplier = 1f;

	public string battleEnemyID;  // this is the battle enemy id that has the prefab path

	public int entersOnWave = 0;

	public Dictionary<int, int> unitKeys; // update when awakening relevant level changes

	public BattleCharacter battleCharacter;

	private int experience;

	private List<Effect> effects;


 	/// <summary>
 	/// stats that are temporary for a battle only go here
  	/// </summary>
	public int displayExp
	{
		// The larger of the two wins, so a display value below the real experience is ignored.
		get { return (displayExperience > experience) ? displayExperience : experience; }
		set { displayExperience = value; }
	}

	public bool isMaxRank
	{
		get { return rank >= maxRank; }
	}

	public override UnityEngine.Color rarityColor
	{
		get { return isMaxRank ? ColorConstants.RarityColor(rarity + 1) : ColorConstants.RarityColor(rarity); }
	}

	public string rarityNameWithRank
	{
		get { return rarityNameForNumber(isMaxRank ? rarity + 1 : rarity); }
	}

	public override string rarityIcon
	{
		get {
			return
				"Ico_Rarity_" +
				System.Threading.Thread.CurrentThread
					.CurrentCulture.TextInfo.ToTitleCase(rarityNameWithRank)
					.Replace(" ", String.Empty);
		}
	}

	public string localizedDisplayRarity
	{
		get {
			if (isMaxRank && localizeRarityIDSuffix.ContainsKey(rarity + 1)) {
				return LocUtil.LocalizeEnum(localizeRarityIDSuffix[rarity + 1]);
			} else if (localizeRarityIDSuffix.ContainsKey(rarity)) {
				return string.Format("{0} {1}", LocUtil.LocalizeEnum(localizeRarityIDSuffix[rarity]), rank);
			} else {
				Debug.LogError("GSCharacter.localizedDisplayRarity: Failed to localized rarity " + rarity + " for character " + id + " of rank " + rank + ".");
				return rarityNameWithRank;
			}
		}
	}

	public float multiplier
	{
		get { return _multiplier; }
		set {
			// Only clamps down. Raising the multiplier never heals, and hp is compared against
			// maxHP recomputed for the new multiplier.
			_multiplier = value;
			if (hp > maxHP)
				hp = maxHP;
		}
	}
	protected float _multiplier = 1f;

	protected int _maxAwakenLevel = -1;

	// Experience stuff
	public override void ClearCache()
	{
		base.ClearCache();
		_skills = null;
		_friendshipSkill = null;
		_level = -1;
		_petCached = false;
	}

	public void ClearCachedPet()
	{
		_petCached = false;
	}

	~Character()
	{
		// clean up stat changes done from pet abilities
		PetManager.OnAnyUpdate -= _onPetsUpdated;
		PetManager.OnPetActivated -= _onPetActivated;
	}

	// The handlers that FromCharacter gave to PetManager's events.
	private PetManager.PetsUpdated _onPetsUpdated;
	private PetManager.PetActivated _onPetActivated;

	// update tracker to indicate that the display should update
	private int displayExperience = -1;

	// cache for "level"
	private int _levelCacheForExp = 0;
	private int _levelCacheEffectsHash;
	private int _level = -1;

	// Normal methods
	public int level
	{
		get {
			// _level < 1 forces the first computation. After that, only a change of experience or
			// of the effects hash recomputes.
			if (this.effectsHash != _levelCacheEffectsHash || this.experience != _levelCacheForExp || _level < 1) {
				_level = GSLevelExperience.levelFromExperience(rarity, experience);
				// Level buffs are applied to the table level and floored. Example: 10 with a +10%
				// buff gives 11.
				_level = Mathf.FloorToInt(ApplyStatAdjustments(StatType.level, _level));
				_levelCacheForExp = this.experience;
				_levelCacheEffectsHash = this.effectsHash;
			}

			return _level;
		}
	}

	/// <summary>
	/// Get the skills of the character after applying upgrades and decay.
	/// </summary>
	private List<Skill> _skills;
	private Skill _friendshipSkill;
	[JsonIgnore]
	public List<Skill> skills
	{
		get {
			int awakenToUse = awakenedLevel;
			// Note: This is _skills == null by original design, but that causes wacky infinate loops when
			//  ClearCache is called and executed off of a Unity thread (as network packets).
			//  That should be fixed that directly, but for now, using method that doesn't hang.
			if (_skills == null || awakenToUse != skillCacheAwakenLevel) {
				// The cache is keyed on the awakened level, so changing unitKeys rebuilds the list
				// on next access.
				_skills = new List<Skill>();

				foreach (var pair in rawSkills) {
					List<GSSkill> curSkillList = pair.Value;
					int skillMinAwaken = curSkillList.Min(x => x.awakenLevel);
					int awakenedLevelToUseForSkill = awakenToUse;
					// For ASP skills, use the fused skill's min awaken ability regardless of
					// the ones before it.
					if (skillsOverridden) {
						// For overridden skills the group's lowest awaken level is always reached,
						// so every group yields a skill. Otherwise a group whose entries all need
						// a higher awakening contributes nothing.
						awakenedLevelToUseForSkill = Mathf.Max(awakenToUse, skillMinAwaken);
					}
					// Takes the highest-tier entry the awakening reaches. Example: entries at 0, 2
					// and 4 with awakening 3 pick the 2.
					IEnumerable<GSSkill> awakenedSkills = curSkillList.Where(x => x.awakenLevel <= awakenedLevelToUseForSkill);
					GSSkill awakenedSkill = awakenedSkills.OrderByDescending(x => x.awakenLevel).FirstOrDefault();
					if (awakenedSkill != null) {
						_skills.Add(Skill.FromStaticSkill(awakenedSkill, this));
					}
				}

				skillCacheAwakenLevel = awakenToUse;
			}

			return _skills;
		}
	}

	[JsonIgnore]
	public int maxAwakeningLevel
	{
		get {
			// With no raw skills this stays -1 and the loop runs on every access.
			if (_maxAwakenLevel < 0) {
				foreach (List<GSSkill> curSkillList in rawSkills.Values) {
					foreach (var skill in curSkillList) {
						_maxAwakenLevel = Mathf.Max(_maxAwakenLevel, skill.awakenLevel);
					}
				}
			}
			return _maxAwakenLevel;
		}
	}

	[JsonIgnore]
	public bool canAwaken
	{
		get {
			if (awakenedLevel >= maxAwakeningLevel) {
				return false;
			}
			int craftingId = AwakenDB.GetAwakeningCraftingID(classID, awakenedLevel + 1);
			List<GSCraftingRequirement> craftingReq = CraftingDB.GetCraftingRequirement(craftingId);
			if (craftingReq == null) {
				Debug.LogWarning(Str.Build(name, " GSCharacter.canAwaken not crafting requirements for crafting id ", craftingId.ToString()));
				return false;
			}

			// Only item requirements (type 1) are checked against the user's inventory; other
			// requirement types pass here.
			foreach (var cost in craftingReq) {
				// Check for item types
				if (cost.craftingReqType == 1) {
					if (!BlitzHelper.currentUser.items.ContainsKey(cost.reqKey) ||
						BlitzHelper.currentUser.items[cost.reqKey] < cost.reqVal) {
						return false;
					}
				}
			}

			return true;
		}
	}

	[JsonIgnore]
	public bool canRankUp
	{
		get {
			if (this.rank >= this.maxRank) {
				return false;
			}

			var costs = GSCharacterRankUp.GetRankUpCosts(this);
			if (costs == null) {
				Debug.LogError("Character.canRankUp: Cannot find rank up costs for character with id \"" + this.id + "\", rarity " + this.rarity + " and rank " + this.rank + ".");
				return false;
			}

			return BlitzHelper.currentUser.items.ContainsKey(tokenItemID) && BlitzHelper.currentUser.items[tokenItemID] >= costs.tokenQuantity;
		}
	}

	[JsonIgnore]
	public Skill nextAwakeningSkill
	{
		get {
			foreach (List<GSSkill> curSkillList in rawSkills.Values) {
				GSSkill nextSkill = curSkillList.Find(x => x.awakenLevel == awakenedLevel + 1);
				if (nextSkill != null) {
					return Skill.FromStaticSkill(nextSkill, this);
				}

			}
			return null;
		}
	}


	[JsonIgnore]
	public Skill friendshipSkill
	{
		get {
			if (_friendshipSkill == null)
				_friendshipSkill = rawFriendshipSkill != null ? Skill.FromStaticSkill(rawFriendshipSkill, this) : null;
			return _friendshipSkill;
		}
	}

	[JsonIgnore]
	public bool isBoss
	{
		get {
			return bossType != BossType.NotBoss;
		}
	}

	// stats
	[JsonIgnore]
	protected float powerFromLevel
	{
		get {
			// The following 3 variables rely on data in the static DB
			float exponent = GSProperties.ByIdAsFloat("power graph " + rarityNameForNumber(rarity) + " exponent");
			float scale = GSProperties.ByIdAsFloat("power graph " + rarityNameForNumber(rarity) + " scale");
			float offset = GSProperties.ByIdAsFloat("power graph " + rarityNameForNumber(rarity) + " offset");

			// levelFraction: (level - 1) / 59 => 1 to 60 / 59
			float levelFraction = GSProperties.ByIdAsFloat("power distribution level fraction");
			// Level 1 gives 0, level 60 gives the full levelFraction. Unlike Power, this has no
			// rank or awaken terms.
			float defensePowerFraction = (this.level - 1) / 59f * levelFraction;

			// (defensePowerFraction ^ exponent) * scale + offset
			return (Mathf.Pow(defensePowerFraction, exponent) * scale + offset) * multiplier;
		}
	}

	private int _powerCacheForLevel;
	private int _powerCacheForAwakenedLevel;
	private int _powerCacheForRank;
	private float _powerCacheForMultiplier;
	private int _powerCacheEffectsHash;
	private float _power = -1f;
	public static float Power(int level, int rarity, int awakenedLevel, int maxAwakenLevel, int rank, float multiplier, out string log)
	{
		// The following 3 variables rely on data in the static DB
		float exponent = GSProperties.ByIdAsFloat("power graph " + rarityNameForNumber(rarity) + " exponent");
		float scale = GSProperties.ByIdAsFloat("power graph " + rarityNameForNumber(rarity) + " scale");
		float offset = GSProperties.ByIdAsFloat("power graph " + rarityNameForNumber(rarity) + " offset");

		float levelFraction = GSProperties.ByIdAsFloat("power distribution level fraction");
		float rankFraction = GSProperties.ByIdAsFloat("power distribution rank fraction");
		float awakenFraction = GSProperties.ByIdAsFloat("power distribution awaken fraction");

		// Awaken fraction
		float awakenProgress = maxAwakenLevel > 0 ? Mathf.Clamp01((float)awakenedLevel / (float)maxAwakenLevel) : 1;

		// Example: level 31, awakening 2 of 4 and rank 3 give 30/59*levelFraction +
		// 0.5*awakenFraction + 0.5*rankFraction. A max awaken level of 0 or less counts as fully
		// awakened.
		float powerFraction = (level - 1) / 59.0f * levelFraction + awakenProgress * awakenFraction + rank / 6.0f * rankFraction;
		float defensePower = Mathf.Pow(powerFraction, exponent) * scale + offset;
		var power = defensePower * multiplier;
		log = "power = " + power + " = multiplier " + multiplier + " * calculated " + defensePower + "\n"
			+ "calculated = ((level " + level + " - 1) / 59 * levelFraction " + levelFraction + " + awakenProgress " + awakenProgress + " * awakenFraction " + awakenFraction + " + rank " + rank + " / 6 * rankFraction " + rankFraction + ") ^ exp " + exponent
			+ " * scale " + scale + " + offset " + offset;

		return power;
	}

	public static float DisplayPower(int level, int rarity, int awakenedLevel, int maxAwakenLevel, int rank, float multiplier, Pet pet)
	{
		string log;
		var power = Power(level, rarity, awakenedLevel, maxAwakenLevel, rank, multiplier, out log);
		return DisplayPower(power, awakenedLevel, maxAwakenLevel, pet);
	}

	public static float DisplayPower(float power, int awakenedLevel, int maxAwakenLevel, Pet pet)
	{
		// pet power is aready a fraction of it's penta-star value. heh :p
		float petPower = pet != null ? pet.displayPower : 0f;
		// This share of the total is unlocked in proportion to awakening. The rest is always
		// shown.
		float awakenedDisplayPowerBonus = GSProperties.ByIdAsFloat("display power skill upgrades");

		float maxAwakenFraction = maxAwakenLevel == 0 ? 1f : Mathf.Clamp01((float)awakenedLevel / (float)maxAwakenLevel);
		float totalPower = power + petPower;
		float totalAwakenPower = maxAwakenFraction * totalPower * awakenedDisplayPowerBonus;
		// Example: power plus pet 1000, bonus 0.2 and awakening 1 of 4 give 800 + 0.25 * 200 =
		// 850. At full awakening it equals the total.
		float fullPower = (totalPower * (1 - awakenedDisplayPowerBonus)) +  totalAwakenPower;

		return fullPower;
	}

	[JsonIgnore]
	public float power
	{
		get {
			// A positive override skips the formula, the cache and all stat adjustments, but is
			// still scaled by multiplier.
			if (powerOverride > 0) {
				return powerOverride * multiplier;
			} else {
				// Any change to level, rank, awakening, effects or multiplier invalidates the
				// cached value. _power < 0 forces the first computation.
				if (level != _powerCacheForLevel ||
					rank != _powerCacheForRank ||
					awakenedLevel != _powerCacheForAwakenedLevel ||
					effectsHash != _powerCacheEffectsHash ||
					multiplier != _powerCacheForMultiplier ||
					_power < 0f) {

					string log;
					float calculatedPower = Power(level, rarity, awakenedLevel, maxAwakeningLevel, rank, multiplier, out log);

					_power = ApplyStatAdjustments(StatType.power, calculatedPower);
					_powerCacheForLevel = level;
					_powerCacheForAwakenedLevel = awakenedLevel;
					_powerCacheForRank = rank;
					_powerCacheForMultiplier = multiplier;
					_powerCacheEffectsHash = effectsHash;
				}
				return _power;
			}
		}
	}

	[JsonIgnore]
	public float displayPower
	{
		// This can differ from power if the character has a petAttaches
		get {
			return DisplayPower(power, awakenedLevel, maxAwakeningLevel, activePet);
		}
	}

	/// <summary>
	/// Defense Power is the raw power stat of a character.
	/// This is used for calculating HPs, Crit, as well as defense power.
	///
	/// </summary>
	private int _defensePowerCacheEffectsHash;
	private float _defensePowerCachePower = -1f; // if power value changes, then redo _defensePower
	private float _defensePower = -1f;
	[JsonIgnore]
	public float defensePower
	{
		get {
			if (this.power != _defensePowerCachePower || this.effectsHash != _defensePowerCacheEffectsHash || _defensePower < 0f) {
				float calculatedDefensePower = fractionDefense * power;

				_defensePower = ApplyStatAdjustments(StatType.defensePower, calculatedDefensePower);
				_defensePowerCacheEffectsHash = this.effectsHash;
				_defensePowerCachePower = power;
			}

			return _defensePower;
		}
	}

	public void AdjustDefense(float pct)
	{
		// fractionDefense is not a cache key, so the cached value is reset to force a recompute.
		fractionDefense *= pct;
		// force recalculation of defense power
		_defensePower = -1f;
	}

	private int _maxHPCacheEffectsHash;
	private float _maxHPCachePower = -1f; // if power value changes, then redo _maxHP
	private float _maxHP = -1;
	[JsonIgnore]
	public float maxHP
	{
		get {
			float defPow = defensePower;
			if (effectsHash != _maxHPCacheEffectsHash || defPow != _maxHPCachePower || _maxHP < 0) {
				// maxHP needs to be recalculated
				float hpFraction = -1;
				// Before the first computation, hpFraction stays -1, so a living character would
				// be set to 1 hp here. FromCharacter assigns hp only after reading maxHP.
				if (this._maxHP > Util.LOWEST_PRECISION_EPSILON && !isDead) {
					// Record the percent that your hp was at before max changes.
					// So the character doesn't get instantly healed
					hpFraction = InPreview() ? (GetHealthPreview() / maxHealthPreview) : (hp / _maxHP);
				}
				float maxHp = Mathf.Max(maxHPForPower(defPow), 1);

				_maxHPCachePower = defPow; // remember cache defensePower
				_maxHPCacheEffectsHash = effectsHash;
				if (!Util.Approximately(this._maxHP, maxHp)) {
					// Keeps the old health percentage across a max change. Example: 500 of 1000 hp
					// with a new max of 1200 gives 600. A living character is clamped to at least
					// 1, so a recompute never kills. A dead one stays at 0.
					float newHp = !isDead ? Mathf.Clamp(Mathf.RoundToInt(hpFraction*maxHp), 1, maxHp) : 0;
					// In preview only the preview max and health change. _maxHP and hp keep their
					// real values for when the preview ends.
					if (InPreview()) {
						// preview mode won't take effect;
						maxHealthPreview = maxHp;
						SetHealthPreview(newHp);
					} else {
						// record new stats
						_maxHP = maxHp;
						hp = newHp;
					}

					if (battleCharacter != null) {
						battleCharacter.SetValueUpdateRequired();
					}
				}
			}

			return InPreview() ? maxHealthPreview : _maxHP;
		}
	}

	public float maxHPLevelOnly
	{
		get {
			float defPowFromLevel = this.fractionDefense * this.powerFromLevel;
			return maxHPForPower(defPowFromLevel);
		}
	}

	[JsonIgnore]
	public float maxHPUnscaled
	{
		get {
			float defPow = defensePower;
			if (effectsHash != _maxHPUnscaledCacheEffectsHash || defPow != _maxHPUnscaledCachePower || _maxHPUnscaled < 0) {
				_maxHPUnscaled = maxHPForPower(defensePower, false);

				_maxHPUnscaledCachePower = defPow; // remember cache defensePower
				_maxHPUnscaledCacheEffectsHash = effectsHash;
			}

			return _maxHPUnscaled;
		}
	}

	private float maxHPForPower(float defPow, bool bossScaled = true)
	{
		// health scored as fixed point multiple. eg. 1.24 * 10000 = 12400, and not 12399.999942206384
		float hpWeight = GSProperties.ByIdAsFloat("hp weight");
		// The defense stat reduces hp. Example: defense 0.25 keeps 75% of defPow * hpWeight.
		float scaledMaxHp = defPow * hpWeight * (1.0f - defense);

		if (bossScaled) {
			// multiply constant based on boss type
			scaledMaxHp *= bossMultiplier;
		}

		float maxHpAfterEffects = ApplyStatAdjustments(StatType.maxHp, scaledMaxHp);
		// Max hp is always a whole number.
		return Mathf.RoundToInt(maxHpAfterEffects);
	}

	private int _maxHPUnscaledCacheEffectsHash;
	private float _maxHPUnscaledCachePower = -1f; // if power value changes, then redo _maxHP
	private float _maxHPUnscaled = -1;

	[JsonIgnore]
	public float bossMultiplier
	{
		get {
			float bm = 1f;
			if (bossType == BossType.MiniBoss) {
				bm = GSProperties.ByIdAsFloat("miniboss hp multiplier");
			} else if (bossType == BossType.Boss) {
				bm = GSProperties.ByIdAsFloat("boss hp multiplier");
			} else if (bossType == BossType.IntroBoss) {
				bm = GSProperties.ByIdAsFloat("intro boss hp multiplier");
			}
			return bm;
		}
	}

	[JsonIgnore]
	public float hpDescaled
	{
		get {
			// Converts boss-scaled hp back to the unscaled range. Non-bosses divide by 1.
			return hp / bossMultiplier;
		}
	}

	[JsonIgnore]
	public Skill attackSkill
	{
		get {
			Skill chosenAttack = null;
			// The last damaging skill in the list wins, not the first.
			foreach (Skill skill in skills) {
				bool skillIsDamage = skill.staticEffects.Any(x => x != null &&
															 x.type == EffectType.Damage &&
															 x.statSourceTarget == EffectTargetType.Caster &&
															 x.statSource == StatType.attackPower);
				if (skillIsDamage) {
					chosenAttack = skill;
				}
			}

			// The server will reference choice 1 before anything else, so if the player has
			// a skill in choice 1 that doesn't have cd, and it wasn't chosen as an attack skill
			// but it'll be treated as one on the server, then just use it for preview.
			if (chosenAttack == null) {
				// Fallback: choice 1 counts as the attack only when it has no cooldown.
				Skill skill1 = skills.FirstOrDefault(x => x.skillID == skillID1);
				if (skill1 != null && skill1.cooldown == 0) {
					chosenAttack = skill1;
				}
			}

			return chosenAttack;
		}
	}

	public float attackPower
	{
		get {
			return attackPowerFromPower(fractionAttack * power);
		}
	}

	public float attackPowerUnbuffed
	{
		get {
			return attackPowerFromPowerUnbuffed(fractionAttack * power);
		}
	}

	public float attackPowerFromLevel
	{
		get {
			return attackPowerFromPower(fractionAttack * powerFromLevel);
		}
	}

	private float attackPowerFromPower(float pow)
	{
		float baseValue = attackPowerFromPowerUnbuffed(pow);
		return ApplyStatAdjustments(StatType.attackPower, baseValue);
	}

	private float attackPowerFromPowerUnbuffed(float pow)
	{
		float powerValue = pow;
		float doubleWeight = GSProperties.ByIdAsFloat("double chance weight");
		float speedWeight = GSProperties.ByIdAsFloat("speed weight");

		float powerFromSpeed = ((speed / speedWeight)
			* GSProperties.ByIdAsFloat("speed power damage reduction fraction"));
		
		// Strips out the expected bonus from double hits and crits, then the speed share. Example:
		// 1000 with doubleChance 0.1, weight 1, crit 0.2 and critDamage 1.5 gives 1000 / 1.2 =
		// 833.3, minus the speed share.
		powerValue = powerValue / (1 + doubleChance * doubleWeight + crit * (critDamage - 1)) - powerFromSpeed;

		return powerValue;
	}

	/// <summary>
	/// Damage base multiplier from data (Externally set in battle and UI)
	/// </summary>
	public float damageMultiplier
	{
		get {
			return ApplyStatAdjustments(StatType.damage, baseDamageMultiplier);
		}
	}

	[JsonIgnore]
	public float attackDamageBasic
	{
		get {
			// one form of sorcery..
			return attackPower * GSProperties.ByIdAsFloat("damage weight");
		}
	}

	/// <summary>
	/// Predicts the current damage that would be dealt assuming the strongest skill had the right stat source
	/// Note: this requires that the Character has a reference to a BattleCharacter
	/// </summary>
	/// <returns>The attack damage.</returns>
	public float SimulateAttackDamage()
	{
		//The server will reference choice 1 before anything else, so if the player has
		//a skill in choice 1 that doesn't have cd, and it wasn't chosen as an attack skill
		//but it'll be treated as one on the server, then just use it for preview.
		Skill skillChosen = attackSkill;
		float baseDmg = attackDamageBasic;
		if (skillChosen == null) {
			// fallback to global stat, since this is not an attack anyway
			return baseDmg;
		} else {
			bool skillHasHpSource = false;
			if (skillChosen.spawnedEffects != null) {
				skillHasHpSource = skillChosen.spawnedEffects.Any(x => x.statSource == StatType.hp);
			} else {
				skillHasHpSource = skillChosen.staticEffects.Any(x => x.statSource == StatType.hp);
			}

			if (battleCharacter == null) {
				return baseDmg;
			}

			// Defense is zeroed only for the simulation and restored on both the success and the
			// exception path.
			float savedDefense = battleCharacter.character.defense;
			//simulate the skill output without defense
			battleCharacter.character.defense = 0f;
			float skillDmg = 0;
			try {
				List<Effect> dmgEffects = skillChosen.SpawnEffects(battleCharacter, battleCharacter);
				skillDmg = dmgEffects.Sum(x => x.damagePreviewWithoutSequence);
			} catch (Exception e) {
				// Note: A lot of errors could potentially be thrown here in the UI (like
				// when a dictionary contains an unexpected key), but we don't want a crash handling
				// exception here to throw a log or crash the game .
				battleCharacter.character.defense = savedDefense;
				throw e;
			}
			battleCharacter.character.defense = savedDefense;

			// The result is never below the plain stat-based damage.
			return Mathf.Max(baseDmg, skillDmg);
		}
	}

	[JsonIgnore]
	public float willPower
	{
		get {
			// willPower calculation
			float baseValue = willPowerUnbuffed;
			return ApplyStatAdjustments(StatType.willPower, baseValue);
		}
	}

	[JsonIgnore]
	public float willPowerUnbuffed
	{
		get {
			return fractionWill * power;
		}
	}

	[JsonIgnore]
	public float skillPower
	{
		get {
			float baseValue = skillPowerUnbuffed;
			return ApplyStatAdjustments(StatType.skillPower, baseValue);
		}
	}

	[JsonIgnore]
	public float skillPowerUnbuffed
	{
		get {
			float willWeight = GSProperties.ByIdAsFloat("will power weight for skills");
			float attackWeight = GSProperties.ByIdAsFloat("attack power weight for skills");
			float weightAverage = (willWeight + attackWeight) / 2.0f;
			float addedAttack = attackPower - attackPowerUnbuffed;
			float addedWill = willPower - willPowerUnbuffed;
			float totalPower = power - defensePower + addedAttack + addedWill;
			return totalPower * weightAverage;
		}
	}

    public static bool IsStatValueZero(float value)
    {
        // Values at or below the epsilon count as zero. Example: 0.5 rounds up to 1 and counts as
        // alive.
        return Mathf.CeilToInt(value - Core.Util.LOW_PRECISION_EPSILON) <= 0;
    }

    /// <summary>
    /// Quick way to determine if the character is dead or not
    /// </summary>
    [JsonIgnore]
    public bool isDead
    {
        get { return IsStatValueZero(hp); }
    }

	[JsonIgnore]
	public float Speed
	{
		get {
			// Convert speed => raw power for effective speed
			float adjustedSpeed = ApplyStatAdjustments(StatType.speed, speed);
			return adjustedSpeed;
		}
	}

	[JsonIgnore]
	public float Defense
	{
		get {
			return ApplyStatAdjustments(StatType.defense, defense);
		}
	}

	[JsonIgnore]
	public float Crit
	{
		get {
			float unadjustedSpeed = Speed / GSProperties.ByIdAsFloat("speed weight");
			float powerFromSpeed = unadjustedSpeed * GSProperties.ByIdAsFloat("speed power crit bonus fraction");
			float speedDerivedCrit = powerFromSpeed * GSProperties.ByIdAsFloat("crit weight");
			// The speed-derived crit is added after adjustments, so crit buffs don't scale it.
			// Speed buffs still do, through Speed.
			return ApplyStatAdjustments(StatType.crit, crit) + speedDerivedCrit;
		}
	}

	[JsonIgnore]
	public float CritDamage
	{
		get {
			return ApplyStatAdjustments(StatType.critDamage, critDamage);
		}
	}

	private int _awakenedLevelForKeyCount = 0;
	private int _awakenedLevel = -1;
	[JsonIgnore]
	public new int awakenedLevel
	{
		get {
			if (unitKeys == null) {
				return 0;
			}
			// Keyed on the key count only. Changing the quantity of an existing key is not picked
			// up until a key is added or removed.
			if (unitKeys.Count != _awakenedLevelForKeyCount || _awakenedLevel < 0) {
				_awakenedLevel = AwakenDB.GetAwakendLevel(unitKeys);
				_awakenedLevelForKeyCount = unitKeys.Count;
			}

			return _awakenedLevel;
		}
	}

	[JsonIgnore]
	public new int maxLevel
	{
		get {
			// Example: rank 3 caps level at 30.
			return rank * 10;
		}
	}

	[JsonIgnore]
	public new int experienceThisLevel
	{
		get {
			return experience - GSLevelExperience.total(level, rarity);
		}
	}

	[JsonIgnore]
	public new int experienceToNextLevel
	{
		get {
			return GSLevelExperience.toNext(level, rarity) - experienceThisLevel;
		}
	}

	private void PetsUpdated(List<Pet> pets, string source)
	{
	    // batch pets are loaded before battle-pvp-prior and battle-progress-boss
        // which references the pet during battle
		_petCached = false;
	}

	private void PetActivated(Pet pet, string source)
	{
		// Need to make sure this new active pet is not referenced in activePet (this is _pet)
		// Any subsequent access of the activePet reference will find the new active pet.
		_petCached = false;
	}

	private Pet _pet;
	private bool _petCached = false;
	/// <summary>
	/// Grab a reference to a pet that matches this character. If it exists.
	/// Checks :
	/// - active opponent
	/// - all of active users pets
	/// - all of potential users pets
	/// - all of users stock pets
	/// </summary>
	[JsonIgnore]
	public Pet activePet
	{
		get {
			// hold up, not logged in yet.
			if (BlitzHelper.currentUser == null) {
				return null;
			}
			// Only a found pet is cached. When there is none, every access searches again.
			if (!_petCached) {
				var pets = GetAllEquippedPets();
				// Only the first active pet is used.
				_pet = pets.FirstOrDefault(match => match.active);
				if (_pet != null) {
					_petCached = true;
					_pet.ClearCache();
				}
			}
			return _pet;
		}
	}

	public Pet[] GetAllEquippedPets()
	{
		var unfilteredPets = new List<Pet>(BlitzHelper.currentUser.pets.Values);
		if (BattleInitData.pvpOpponentData != null && BattleInitData.pvpOpponentData.pets != null) {
			unfilteredPets.AddRange(BattleInitData.pvpOpponentData.pets);
		}
		if (BattleInitData.potentialOpponentsData != null) {
			foreach (var oppData in BattleInitData.potentialOpponentsData) {
				if (oppData.pets != null) {
					unfilteredPets.AddRange(oppData.pets);
				}
			}
		}
		// this ignores the pet for battle prior, but that also means you probably aren't going to have a pet
		unfilteredPets.AddRange(ServerObjects.PlayerProfile.GetPets());

		// Pets are filtered to this unit and deduplicated by petID. The first occurrence wins, in
		// the order: user, pvp opponent, potential opponents, profile.
		return unfilteredPets
			.Where(match => match.unitID == unitID)
			.GroupBy(pet => pet.petID)
			.Select((IGrouping<int, Pet> group) => group.First())
			.ToArray();
	}

	// simulate buff for racial bonuses in environments like battle prep.
	public float RaceBonusAgainstRace(string race)
	{
		return GetEffectsOfType(EffectType.Buff)
			.Where(x => x.statAffected == StatType.raceBonus && x.property == race && x.isEnabled)
			.Sum(x => x.setAmount);
	}

	// simulate debuff for racial defense in environments like battle prep.
	public float RaceDefenseAgainstRace(string race)
	{
		return GetEffectsOfType(EffectType.Buff)
			.Where(x => x.statAffected == StatType.raceDefense && x.property == race && x.isEnabled)
			.Sum(x => x.setAmount);
	}

	// simulate buff for racial bonuses in environments like battle prep.
	public float AffinityBonusAgainstAffinity(string affinity)
	{
		return GetEffectsOfType(EffectType.Buff)
			.Where(x => x.statAffected == StatType.affinityBonus && x.property == affinity && x.isEnabled)
			.Sum(x => x.setAmount);
	}

	// simulate affinity for racial defense in environments like battle prep.
	public float AffinityDefenseAgainstAffinity(string affinity)
	{
		return GetEffectsOfType(EffectType.Buff)
			.Where(x => x.statAffected == StatType.affinityDefense && x.property == affinity && x.isEnabled)
			.Sum(x => x.setAmount);
	}

	public float GetStatValue(StatType statType)
	{
		switch (statType) {
		case StatType.none:
			return 0.0f;
		case StatType.maxHp:
			return maxHP;
		case StatType.speed:
			return Speed;
		case StatType.damage:
			return damageMultiplier;
		case StatType.defense:
			return Defense;
		case StatType.crit:
			return Crit;
		case StatType.critDamage:
			return CritDamage;
		case StatType.level:
			return level;
		case StatType.attackPower:
			return attackPower;
		case StatType.defensePower:
			return defensePower;
		case StatType.willPower:
			return willPower;
		case StatType.power:
			return power;
		case StatType.hp:
			return hp;
		case StatType.shield:
			return shield;
		case StatType.skillPower:
			return skillPower;
		case StatType.defenseUnbuffed:
			return defense;
		case StatType.attackPowerUnbuffed:
			return attackPowerUnbuffed;
		case StatType.willPowerUnbuffed:
			return willPowerUnbuffed;
		case StatType.skillPowerUnbuffed:
			return skillPowerUnbuffed;
		case StatType.defenseRating:
			return Defense;
		}

		Debug.LogError("Character.GetStatValue: Trying to get context specific stat type \"" + statType + "\"");

		return 0.0f;
	}

	private float ApplyStatAdjustments(StatType statType, float baseAmount)
	{
		float additiveBuffs = 0;
		// Pet stats matching this stat type are always flat additions.
		if (activePet != null) {
			for (int i = 0; i < activePet.stats.Count; i++) {
				if (activePet.stats[i].statTypeForPetStatType == statType) {
					additiveBuffs += activePet.stats[i].amount;
				}
			}
		}

		float buffMultiplier = 1f;
		var buffs = GetEffectsOfType(EffectType.Buff);
		for (int i = 0; i < buffs.Count; i++) {
			// Some buffs are multiplicative, some are additiive modifying %
			if (buffs[i].statAffected == statType) {
				// Buffs that store an amount add a flat value. All others add their fraction to a
				// single shared multiplier, so two 10% buffs give 1.2, not 1.21.
				if (buffs[i].storesAmount) {
					additiveBuffs += buffs[i].setAmount;
				} else {
					buffMultiplier += buffs[i].statSourceFraction;
				}
			}
		}

		string buffMinKey = statType + " buff min";
		var minBuff = GSStaticData<GSProperties>.IDExists(buffMinKey) ? GSProperties.ByIdAsFloat(buffMinKey) : float.PositiveInfinity;
		// Buffs can only raise the multiplier. The "<stat> buff min" property, if present, acts as
		// the upper cap; otherwise there is no cap.
		buffMultiplier = Mathf.Clamp(buffMultiplier, 1, minBuff);

		float debuffMultiplier = 1f;
		var debuffs = GetEffectsOfType(EffectType.Debuff);
		for (int i = 0; i < debuffs.Count; i++) {
			// Some buffs are multiplicative, some are additiive modifying %
			if (debuffs[i].statAffected == statType) {
				if (debuffs[i].storesAmount) {
					additiveBuffs -= debuffs[i].setAmount;
				} else {
					debuffMultiplier -= debuffs[i].statSourceFraction;
				}
			}
		}

		if (statType == StatType.speed && HasEffect(EffectType.Chill)) {
			debuffMultiplier -= GSProperties.ByIdAsFloat("chill speed reduction");
		}

		string debuffMinKey = statType + " debuff min";
		var minDebuff = GSStaticData<GSProperties>.IDExists(debuffMinKey) ? GSProperties.ByIdAsFloat(debuffMinKey) : float.NegativeInfinity;
		// Debuffs can only lower the multiplier. Without a "<stat> debuff min" property there is
		// no floor, so the result can go to zero or below.
		debuffMultiplier = Mathf.Clamp(debuffMultiplier, minDebuff, 1);

		float totalModifier = buffMultiplier * debuffMultiplier;
		// Flat amounts are added before scaling. Example: base 100, pet +20, buff fractions 0.3
		// and debuff fractions 0.2 give (100 + 20) * 1.3 * 0.8 = 124.8.
		return (baseAmount + additiveBuffs) * totalModifier;
	}

	public bool RollForEvasion()
	{
		var evasionEffects = GetEffectsOfType(EffectType.Evasion);

		if (evasionEffects.Count > 0 && EvasionEffect.AttackEvaded(evasionEffects)) {
			return true;
		}

		return false;
	}

	/********************************************************
	 *               Preview battle functions (Start)       *
	 ********************************************************/

	// NOTE: Creates a duplicate of the list if it doesn't exist (and then it will clean up later)
	private List<Effect> effectsPreview;
	public bool InPreview()
	{
		return effectsPreview != null;
	}

	private bool reviveBlockedPreview;
	private float shieldPreview;
	private float healthPreview;
	private float maxHealthPreview;
	public void StartNewPreview()
	{
		reviveBlockedPreview = false;
		// Later effect changes go to this copy, and all getters read it while it is non-null.
		effectsPreview = new List<Effect>(effects);
		this.effectsHash = GetEffectsHash();
		// Preview starts from the real max and health. maxHP may later replace them with
		// preview-only values.
		maxHealthPreview = _maxHP;
		healthPreview = hp;
		shieldPreview = shield;
		battleCharacter.SetValueUpdateRequired();
	}

	public bool IsDeadPreview()
	{
		return IsStatValueZero(healthPreview);
	}

	public bool IsRevivedBlockedPreview()
	{
		return reviveBlockedPreview;
	}

	public float GetHealthPreview()
	{
		return healthPreview;
	}

	public void SetHealthPreview(float amount)
	{
		healthPreview = amount;
	}

	public float GetShieldPreview()
	{
		return shieldPreview;
	}

	public void AddPreviewShield(float amount)
	{
		if (IsDeadPreview()) {
			return;
		}

		shieldPreview += amount;
		battleCharacter.SetValueUpdateRequired();
	}

	public void RemovePreviewShield(float amount)
	{
		if (IsDeadPreview()) {
			return;
		}

		shieldPreview = Mathf.Max(shieldPreview - amount, 0);
		battleCharacter.SetValueUpdateRequired();
	}

	public void ApplyDamagePreview(float damage)
	{
		if (IsDeadPreview()) {
			return;
		}

		damage = Mathf.Round(damage);

		float originalShieldPreview = shieldPreview;
		shieldPreview = Mathf.Max(shieldPreview - damage, 0);

		// Shield absorbs the rounded damage first, and only the remainder reaches health. Example:
		// shield 30 and damage 50 leave shield 0 and take 20 from health. If damage is 30 or less,
		// health is untouched.
		damage -= originalShieldPreview;

		if (damage <= 0) {
			return;
		}

		// Uses the current maxHP, which is the preview max while previewing.
		healthPreview = Mathf.Clamp(healthPreview - damage, 0, maxHP);
		battleCharacter.SetValueUpdateRequired();
	}

	public void ApplyHealPreview(float heal, bool revive = false)
	{
		// A dead preview heals only when reviving and no ReviveBlock is present. A blocked revive
		// is recorded for IsRevivedBlockedPreview.
		if (IsDeadPreview()) {
			if (!revive) {
				return;
			} else if (HasEffect(EffectType.ReviveBlock)) {
				reviveBlockedPreview = true;
				return;
			}
		}

		reviveBlockedPreview = false;

		heal = Mathf.Round(heal);
		healthPreview = Mathf.Clamp(healthPreview + heal, 0, maxHP);
		battleCharacter.SetValueUpdateRequired();
	}

	public void AddPreviewEffect(Effect previewEffect)
	{
		if (effectsPreview == null) {
			return;
		}

		previewEffect.isPreview = true;

		var maxStackCount = previewEffect.effectType.maxStacks;
		var curStackCount = effectsPreview.Count(x => x.type == previewEffect.type);
		// Counts by EffectType, while StackEffect counts by typeID.
		if (curStackCount >= maxStackCount) {
			var buffRemovalCount = curStackCount - maxStackCount + 1;
			var sortedEffects = GetEffectsOfType(previewEffect.type);
			// The effects with the least remaining duration are dropped first, leaving room for
			// exactly one new stack.
			sortedEffects.Sort((a, b) => a.durationRemaining.CompareTo(b.durationRemaining));

			for (int i = 0; i < Mathf.Min(sortedEffects.Count, buffRemovalCount); i++) {
				effectsPreview.Remove(sortedEffects[i]);
			}
		}

		effectsPreview.Add(previewEffect);
		this.effectsHash = GetEffectsHash();
		battleCharacter.SetValueUpdateRequired();
	}

	public void RemovePreviewEffect(Effect previewEffect)
	{
		if (effectsPreview == null) {
			return;
		}

		effectsPreview.Remove(previewEffect);
		this.effectsHash = GetEffectsHash();
		battleCharacter.SetValueUpdateRequired();
	}

	public void EndPreview()
	{
		effectsPreview = null;
		this.effectsHash = GetEffectsHash();
		battleCharacter.SetValueUpdateRequired();
	}

	/********************************************************
	 *               Preview battle functions (End)         *
	 ********************************************************/

	/// <summary>
	/// This will remove the bottom buff, and then stack extra that would go over max
	/// </summary>
	/// <param name="newEffect">New effect.</param>
	public void StackEffect(Effect newEffect, int maxStacks)
	{
		battleCharacter.SetValueUpdateRequired();

		var buffCount = effects.Count(x => x.typeID == newEffect.typeID);
		// Example: maxStacks 3 with 3 present removes 1, the shortest-remaining of that typeID.
		if (buffCount >= maxStacks) {
			RemoveEffect(newEffect.typeID, buffCount - maxStacks + 1);
		}

		effects.Add(newEffect);
		this.effectsHash = GetEffectsHash();
	}

	public void StackEffect(Effect newEffect)
	{
		var maxStacks = newEffect.effectType.maxStacks;
		StackEffect(newEffect, maxStacks);
	}

	public void DumpAllEffects()
	{
		battleCharacter.SetValueUpdateRequired();
		this.effects.Clear();
		this.effectsHash = GetEffectsHash();
	}

	public void RemoveAllEffectsOnDeath()
	{
		battleCharacter.SetValueUpdateRequired();

		// Walks backwards so removals don't skip entries. Pet effects, Deathless and ReviveBlock
		// survive death.
		for (int i = this.effects.Count - 1; i >= 0; i--) {
			if (this.effects[i].isPetEffect) {
				continue;
			}

			if (this.effects[i].type == EffectType.Deathless) {
				continue;
			}

			if (this.effects[i].type == EffectType.ReviveBlock) {
				continue;
			}

			var effect = this.effects[i];
			this.effects.Remove(effect);
			this.effectsHash = GetEffectsHash();
			effect.CleanUp(0);
		}
	}

	public void RemoveEffectsWhere(System.Func<Effect, bool> predicate)
	{
		battleCharacter.SetValueUpdateRequired();

		// Matches are listed first, so effects is not changed while the predicate is enumerating
		// it.
		var effectsToRemove = this.effects.Where(predicate).ToList();
		foreach (var effect in effectsToRemove) {
			this.effects.Remove(effect);
			this.effectsHash = GetEffectsHash();
			effect.CleanUp(0);
		}
	}

	// This is a non-overriding method, which basically clobbers the functionality of List<[type]>.
	public void RemoveEffect(EffectType effectType, int count)
	{
		battleCharacter.SetValueUpdateRequired();

		var sortedEffects = this.GetEffectsOfType(effectType);
		// Removes the effects closest to expiring first.
		sortedEffects.Sort((a, b) => a.durationRemaining.CompareTo(b.durationRemaining));

		for (int i = 0; i < Mathf.Min(sortedEffects.Count, count); i++) {
			var curEffect = sortedEffects[i];
			this.effects.Remove(curEffect);
			this.effectsHash = GetEffectsHash();
			curEffect.CleanUp(0);
		}
	}

	// This is a non-overriding method, which basically clobbers the functionality of List<[type]>.
	public void RemoveEffect(string effectTypeID, int count)
	{
		battleCharacter.SetValueUpdateRequired();

		var sortedEffects = this.GetEffectsOfType(effectTypeID);
		sortedEffects.Sort((a, b) => a.durationRemaining.CompareTo(b.durationRemaining));

		for (int i = 0; i < Mathf.Min(sortedEffects.Count, count); i++) {
			var curEffect = sortedEffects[i];
			this.effects.Remove(curEffect);
			this.effectsHash = GetEffectsHash();
			curEffect.CleanUp(0);
		}
	}

	public void RemoveEffect(EffectType effectType)
	{
		battleCharacter.SetValueUpdateRequired();
		var removedEffects = this.GetEffectsOfType(effectType);

		foreach (var effect in removedEffects) {
			this.effects.Remove(effect);
			this.effectsHash = GetEffectsHash();
			effect.CleanUp(0);
		}
	}

	public void RemoveEffect(Effect effect)
	{
		if (effect == null) {
			return;
		}

		battleCharacter.SetValueUpdateRequired();

		this.effects.Remove(effect);
		this.effectsHash = GetEffectsHash();
		effect.CleanUp(0);
	}

	public bool IsRenderedInactive()
	{
		return this.HasEffectWhere(effect => effect.rendersInactive);
	}

	public void RemoveEndingEffects()
	{
		battleCharacter.SetValueUpdateRequired();
		for (int i = this.effects.Count - 1; i >= 0; i--) {
			var effect = this.effects[i];
			if (effect.ShouldBeRemoved()) {
				this.effects.RemoveAt(i);
				this.effectsHash = GetEffectsHash();
				effect.CleanUp(0);
			}
		}
	}

	public bool HasEffect(EffectType effectType)
	{
		if (effectsPreview != null) {
			return effectsPreview.Any(x => x.type == effectType);
		} else {
			return effects.Any(x => x.type == effectType);
		}
	}

	public bool HasEffect(Effect effect)
	{
		if (effectsPreview != null) {
			return effectsPreview.Contains(effect);
		} else {
			return this.effects.Contains(effect);
		}
	}

	public bool HasEffectWhere(System.Predicate<Effect> predicate)
	{
		if (effectsPreview != null) {
			return effectsPreview.Any(x => predicate(x));
		} else {
			return this.effects.Any(x => predicate(x));
		}
	}

	public List<Effect> GetEffectsOfType(EffectType effectType)
	{
		if (effectsPreview != null) {
			return effectsPreview.Where(x => x.type == effectType).ToList();
		} else if (this.effects != null) {
			return this.effects.Where(x => x.type == effectType).ToList();
		} else {
			return new List<Effect>();
		}
	}

	public List<Effect> GetEffectsOfType(string effectTypeID)
	{
		if (effectsPreview != null) {
			return effectsPreview.Where(x => Str.Equals(x.typeID, effectTypeID)).ToList();
		} else if (this.effects != null) {
			return this.effects.Where(x => Str.Equals(x.typeID, effectTypeID)).ToList();
		} else {
			return new List<Effect>();
		}
	}

	public List<Effect> GetAllEffects(bool excludePreview = false)
	{
		if (effectsPreview != null && !excludePreview) {
			// Returns the live list, not a copy, so callers that modify it must update the effects
			// hash themselves.
			return effectsPreview;
		} else {
			return this.effects;
		}
	}

	private int GetEffectsHash()
	{
		// Order-dependent and wrapping on overflow. Every change to an effect list must be
		// followed by recomputing this, or the stat caches keep stale values.
		int hash = 27;
		foreach (var effect in GetAllEffects()) {
			hash = 13 * hash + effect.GetHashCode();
		}
		return hash;
	}

	public void AddUnitKey(int kID, int q)
	{
		if (unitKeys == null) {
			unitKeys = new Dictionary<int, int>();
		}
		if (unitKeys.ContainsKey(kID)) {
			unitKeys[kID] += q;
		} else {
			unitKeys.Add(kID, q);
		}
	}

	public bool HasKey(int i)
	{
		if (unitKeys == null) {
			return false;
		}
		if (!unitKeys.ContainsKey(i)) {
			return false;
		}
		// A key counts only when it is present with a positive quantity.
		if (unitKeys[i] <= 0) {
			return false;
		}
		return true;
	}

	private int skillCacheAwakenLevel = -1;
	private int effectsHash;

	[JsonIgnore]
	public float shield
	{
		get {
			float sheildTotal = 0f;
			foreach (var shildEffect in GetEffectsOfType(EffectType.Shield)) {
				// Negative shield amounts are ignored rather than subtracted.
				sheildTotal += Mathf.Max(shildEffect.setAmount, 0f);
			}
			return sheildTotal;
		}
	}
}
