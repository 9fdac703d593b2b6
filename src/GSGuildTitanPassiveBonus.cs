/*
 * Links a titan id and level to a passive skill id. GetGuildTitanPassiveSkill finds the row, looks
 * up the skill and builds a Skill for the battle character's character. A missing row returns null
 * without a log. A missing skill logs an error and returns null.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

[Serializable]
public class GSGuildTitanPassiveBonus : GSStaticData<GSGuildTitanPassiveBonus>
{
	public int titanID;
	public int level;
	public string skillID;

	static Dictionary<string, GSGuildTitanPassiveBonus> s_ByID = new Dictionary<string, GSGuildTitanPassiveBonus>();

	public static Skill GetGuildTitanPassiveSkill(BattleCharacter battleCharacter, int titanID, int titanLevel)
	{
		GSGuildTitanPassiveBonus guildTitanPassiveBonus = ByTitanIDLevel(titanID, titanLevel);
		if(guildTitanPassiveBonus == null)
		{
			// If there's no special passive bonus for this level of this titan, it's ok. Not all titans have special rules at different levels.
			return null;
		}

		// Only the first entry of the returned list is used below.
		List<GSSkill> guildTitanPassiveSkill = GSSkill.BySkillID(guildTitanPassiveBonus.skillID, false);
		if(guildTitanPassiveSkill == null || guildTitanPassiveSkill.Count <= 0)
		{
			Debug.LogError("BattleCharacter.ApplyPassives: No skill exists with id \"" + guildTitanPassiveBonus.skillID + "\", " +
								"from titan passive bonus with id \"" + guildTitanPassiveBonus.id + "\", " +
								"for level " + guildTitanPassiveBonus.level +" titan with id \"" + guildTitanPassiveBonus.titanID + "\".");
			return null;
		}

		return Skill.FromStaticSkill(guildTitanPassiveSkill[0], battleCharacter.character, -1);
	}

	public static GSGuildTitanPassiveBonus ByTitanIDLevel(int titanID, int level)
	{
		if(data != null)
		{
			if(s_ByID.Count <= 0)
			{
				foreach(GSGuildTitanPassiveBonus sig in data.Values)
				{
					// Add throws if two rows share an id.
					s_ByID.Add(sig.id, sig);
				}
			}
		}
		// Scans every cached row on each call and returns the first whose titanID and level both
		// match, or null. If the table is not loaded and the cache is empty, this also gives null.
		return s_ByID.Values.Where(x => (x.titanID == titanID && x.level == level)).FirstOrDefault();
	}

	protected override void OnClearStaticCache()
	{
		base.OnClearStaticCache();
		
		s_ByID.Clear();
	}
}
