using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

///<summary>
/// GSCharacter database definition: the static row of a hero or enemy. Character copies it (a
/// JSON round trip) and adds the instance data.
///</summary>
[Serializable]
public class GSCharacter : GSStaticData<GSCharacter>
{
	public string name;
	public string displayName;
	public string localizedName;
	public string localizedDisplayName;
	public string story;
	public string localizedStory;
	public string race;
	public string localizedRace;
	public string affinity;
	public string affinityImage;
	public string image;
	public string resourceName;
	public bool visible = true;
	public int classID;
	public int rarity;
	public int maxRank;
	public int tokenItemID;

	public string skillID1;
	public string skillID2;
	public string skillID3;
	public string skillID4;
	public string skillID5;
	public string skillID6;
	public string friendshipSkillID;
	/// <summary>
	/// True for fused skill sets: every skill group yields its lowest awakening entry at least.
	/// </summary>
	public bool skillsOverridden;

	public float fractionAttack;
	public float fractionDefense;
	public float fractionWill;
	public float defense;
	public float speed;
	public float doubleChance;
	public float crit;
	public float critDamage;

	/// <summary>
	/// Localization suffix of each rarity number, for LocUtil.LocalizeEnum.
	/// </summary>
	public static readonly Dictionary<int, string> localizeRarityIDSuffix = new Dictionary<int, string>()
	{
		{ 1, "Common" },
		{ 2, "Rare" },
		{ 3, "VeryRare" },
		{ 4, "Epic" },
		{ 5, "Legendary" },
		{ 6, "Mythic" },
	};

	static readonly string[] s_RarityNames = { "none", "common", "rare", "very rare", "epic", "legendary", "mythic" };

	[JsonIgnore]
	private Dictionary<string, List<GSSkill>> _rawSkills;
	[JsonIgnore]
	private GSSkill _rawFriendshipSkill;

	public static string rarityNameForNumber(int rarity)
	{
		if (rarity < 0 || rarity >= s_RarityNames.Length)
		{
			return s_RarityNames[0];
		}
		return s_RarityNames[rarity];
	}

	/// <summary>
	/// Case-insensitive; 0 for an unknown name.
	/// </summary>
	public static int rarityNumberForName(string rarityName)
	{
		if (rarityName == null)
		{
			return 0;
		}
		string lowered = rarityName.ToLowerInvariant();
		for (int i = 1; i < s_RarityNames.Length; i++)
		{
			if (s_RarityNames[i] == lowered || s_RarityNames[i].Replace(" ", string.Empty) == lowered)
			{
				return i;
			}
		}
		return 0;
	}

	public static GSCharacter ByClassID(int classID)
	{
		return data.Values.FirstOrDefault(x => x.classID == classID);
	}

	public static GSCharacter ByTokenID(int tokenItemID)
	{
		return data.Values.FirstOrDefault(x => x.tokenItemID == tokenItemID);
	}

	/// <summary>
	/// The skill groups of slots 1 to 6 by skillID, in slot order; each group holds the awakening
	/// tiers of one skill. Built on first use from the skill table.
	/// </summary>
	[JsonIgnore]
	public Dictionary<string, List<GSSkill>> rawSkills
	{
		get
		{
			if (_rawSkills == null)
			{
				_rawSkills = new Dictionary<string, List<GSSkill>>();
				foreach (string skillID in new string[] { skillID1, skillID2, skillID3, skillID4, skillID5, skillID6 })
				{
					if (string.IsNullOrEmpty(skillID) || _rawSkills.ContainsKey(skillID))
					{
						continue;
					}
					List<GSSkill> skills = GSSkill.BySkillID(skillID, false);
					if (skills != null && skills.Count > 0)
					{
						_rawSkills[skillID] = skills;
					}
				}
			}
			return _rawSkills;
		}
	}

	[JsonIgnore]
	public GSSkill rawFriendshipSkill
	{
		get
		{
			if (_rawFriendshipSkill == null && !string.IsNullOrEmpty(friendshipSkillID))
			{
				List<GSSkill> skills = GSSkill.BySkillID(friendshipSkillID, false);
				_rawFriendshipSkill = skills != null ? skills.FirstOrDefault() : null;
			}
			return _rawFriendshipSkill;
		}
	}

	[JsonIgnore]
	public virtual UnityEngine.Color rarityColor
	{
		get { return ColorConstants.RarityColor(rarity); }
	}

	[JsonIgnore]
	public string localizedRarityName
	{
		get { return localizeRarityIDSuffix.ContainsKey(rarity) ? LocUtil.LocalizeEnum(localizeRarityIDSuffix[rarity]) : rarityNameForNumber(rarity); }
	}

	[JsonIgnore]
	public virtual string rarityIcon
	{
		get
		{
			return "Ico_Rarity_" + System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(rarityNameForNumber(rarity)).Replace(" ", String.Empty);
		}
	}

	/// <summary>
	/// The caster's affinity bonus against the other unit's affinity, less the other unit's
	/// affinity defense against this one. 0 when either is not a Character.
	/// </summary>
	public float GetAffinityDamageModifier(Character other)
	{
		Character self = this as Character;
		if (self == null || other == null)
		{
			return 0f;
		}
		return self.AffinityBonusAgainstAffinity(other.affinity) - other.AffinityDefenseAgainstAffinity(affinity);
	}

	public virtual void ClearCache()
	{
		_rawSkills = null;
		_rawFriendshipSkill = null;
	}

	public override void PostRuntimeFill()
	{
		if (!Core.Str.IsEmpty(name))
		{
			localizedName = LocUtil.Localize(name);
		}
		if (!Core.Str.IsEmpty(displayName))
		{
			localizedDisplayName = LocUtil.Localize(displayName);
		}
		if (!Core.Str.IsEmpty(race))
		{
			localizedRace = LocUtil.Localize(race);
		}
		if (!Core.Str.IsEmpty(story))
		{
			localizedStory = LocUtil.Localize(story);
		}
	}
}
