/*
 * Definition of a guild gift: text, image, reward item, priority and chest art. ByNameId indexes
 * rows by name_id on first use and returns null when nothing matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class GSGuildGifts : GSStaticData<GSGuildGifts>
{
	public string name_id;
	public string title;
	public string desc;
	public string img;
	public bool show_giver;
	public int reward_item_id;
	public int priority;
	public RewardSequenceScreen.Skintype chestArt = RewardSequenceScreen.Skintype.GotachBox; // defaulted to this, because it's not a Gacha Box.

	static Dictionary<string, GSGuildGifts> s_ByNameId = new Dictionary<string, GSGuildGifts>();
	
	public static GSGuildGifts ByNameId(string nameid)
	{
		if(data != null)
		{
			if(s_ByNameId.Count <= 0)
			{
				foreach(GSGuildGifts sig in data.Values)
				{
					// When name_id values repeat, the first row in enumeration order is kept and
					// later ones are ignored.
					if(!s_ByNameId.ContainsKey(sig.name_id))
						s_ByNameId.Add(sig.name_id, sig);
				}
			}
			
			if(s_ByNameId.ContainsKey(nameid))
			{
				return s_ByNameId[nameid];
			}
		}
		
		// Returns null quietly, without a log, both when the table is not loaded and when the id
		// is missing.
		return null;
	}

	protected override void OnClearStaticCache()
	{
		base.OnClearStaticCache();
		s_ByNameId.Clear();
	}
}
