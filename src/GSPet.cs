/*
 * Holds pet definitions from static data, along with derived display values. The pet's skill is
 * resolved lazily through the skill table and kept once found. Rarity strings feed the colour, the
 * icon name and a localization key. A static cache maps item IDs to pets and is emptied when the
 * static cache is cleared. Power fraction totals for a rarity are summed from named entries in the
 * properties table.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

[Serializable]
public class GSPet : GSStaticData<GSPet>
{
    public int itemID;
    public string name;
    public string race;
    public string rarity;
    public string skill;
    public string image;
    public string prefab;
    public float prefabYOffset;
   
    //localized
    public string localizedName;
    public string localizedRarity;

    [NonSerialized]
    [Newtonsoft.Json.JsonIgnore]
    private GSSkill _staticSkill;

    [Newtonsoft.Json.JsonIgnore]
    public GSSkill staticSkill
    {
        get
        {
            // A failed lookup is not cached, so each later access searches and logs again.
            if (_staticSkill == null)
            {
                List<GSSkill> ls = GSSkill.BySkillID(skill, false);
                if (ls == null || ls.Count < 1)
                {
                    Debug.LogError("GSPet: no skill found for skillID: " + skill);
                    return null;
                }
                else if (ls.Count > 1)
                {
                    Debug.LogWarning("GSPet: skill " + skill + " has more than 1 awaken level, which pets can't use.");
                }

                // Only the first entry is used, even when a skill has several awaken levels.
                _staticSkill = ls[0];
            }
            return _staticSkill;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public Color rarityColor
    {
        get
        {
            int rarityID = GSCharacter.rarityNumberForName(rarity);
            return ColorConstants.RarityColor(rarityID);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public string rarityIcon
    {
        get
        {
            // Title-cases the rarity with the current culture and removes spaces, so "very rare"
            // becomes "Ico_Rarity_VeryRare".
            return "Ico_Rarity_" + System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(rarity).Replace(" ", string.Empty);
        }
    }

    public static string iconForStatType(PetStatType stat)
    {
        switch(stat)
        {
            case PetStatType.Attack:
                return "Ico_Stat_Attack";
            case PetStatType.Defense:
                return "Ico_Stat_Def";
            case PetStatType.Speed:
                return "Ico_Stat_Speed";
            case PetStatType.Health:
                return "Heart";
            case PetStatType.Crit:
                return "Ico_Stat_Crit";
            case PetStatType.CritDamage:
                return "Ico_Stat_CritDmg";
            case PetStatType.Skill:
                return "Ico_Tab_Skills";
        }
        // A stat type not listed above gives no icon.
        return null;
    }
    [Newtonsoft.Json.JsonIgnore]
    private static Dictionary<int, GSPet> s_ByItemID = new Dictionary<int, GSPet>();

    protected override void OnClearStaticCache()
    {
        base.OnClearStaticCache();
        s_ByItemID.Clear();
    }

    public static GSPet ByItemID(int itemID)
    {
        // Built once from every pet. If two pets share an itemID, the later one in table order
        // replaces the earlier one.
        if (s_ByItemID.Count <= 0)
        {
            if (data == null) { return null; }

            // build the cache
            s_ByItemID = new Dictionary<int, GSPet>(GSStaticData<GSPet>.data.Count);
            foreach (GSPet currPet in GSStaticData<GSPet>.data.Values)
            {
                s_ByItemID[currPet.itemID] = currPet;
            }
        }

        if (s_ByItemID.ContainsKey(itemID))
        {
            return s_ByItemID[itemID];
        }
        else
        {
            Debug.LogError("itemID " + itemID + " was not found!");
        }
        return null;
    }

    public static float powerFractionTotalForRarity(string rarity)
    {
        // Lowercases the rarity so that "Very Rare" forms keys such as "pet power fraction very
        // rare signature".
        rarity = rarity.ToLower();
        int statCount = GSProperties.ByIdAsInt("pet power fraction " + rarity + " stat count");
        float powerFractionTotal = GSProperties.ByIdAsFloat("pet power fraction " + rarity + " signature");
        // The signature fraction is always included, and one more named fraction is added for each
        // stat up to three. A stat count of 2 sums signature, primary and secondary.
        if (statCount >= 1)
        {
            powerFractionTotal += GSProperties.ByIdAsFloat("pet power fraction " + rarity + " primary");
        }
        if (statCount >= 2)
        {
            powerFractionTotal += GSProperties.ByIdAsFloat("pet power fraction " + rarity + " secondary");
        }
        if (statCount >= 3)
        {
            powerFractionTotal += GSProperties.ByIdAsFloat("pet power fraction " + rarity + " tertiary");
        }

        return powerFractionTotal;
    }

    public override void PostRuntimeFill()
    {
        localizedName = LocUtil.Localize(name);
        localizedRarity = LocUtil.Localize(RarityLocalizer(rarity));
    }

    private string RarityLocalizer(string rarity)
    {
        // Matching is exact and case-sensitive, and an unmatched rarity passes an empty key to
        // Localize.
        switch(rarity)
        {
            case "Common": return "Data_ENUM_Common";
            case "Legendary": return "Data_ENUM_Legendary";
            case "Epic": return "Data_ENUM_Epic";
            case "Rare": return "Data_ENUM_Rare";
            case "Very Rare": return "Data_ENUM_VeryRare";
        }
        return Core.Str.EMPTY;
    }
}
