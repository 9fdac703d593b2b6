/*
 * Per-level titan settings: points per chest and experience required. ByLevel indexes the table by
 * level on its first call, then clamps the requested level into the table's range.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class GSGuildTitanLevels : GSStaticData<GSGuildTitanLevels>
{
	public int level;
	public int points_per_chest;
	public int exp_required;

	static Dictionary<int, GSGuildTitanLevels> s_ByLevel = new Dictionary<int, GSGuildTitanLevels>();

	public static GSGuildTitanLevels ByLevel(int level)
	{
		if(data != null)
		{
			if(s_ByLevel.Count <= 0)
			{
				foreach(GSGuildTitanLevels sig in data.Values)
				{
					// Add throws if two rows share a level.
					s_ByLevel.Add(sig.level, sig);
				}
			}

			// The clamp assumes the levels run from 0 to Count-1. Example: with 10 rows, 15
			// becomes 9 and -2 becomes 0. A gap in the numbering logs an error and returns null.
			level = Mathf.Clamp(level, 0, data.Count - 1);
			if(s_ByLevel.ContainsKey(level))
			{
				return s_ByLevel[level];
			}
			else
			{
				Debug.LogError("Level " + level + " was not found!");
			}
		}

		return null;
	}

	protected override void OnClearStaticCache()
	{
		base.OnClearStaticCache();
		
		s_ByLevel.Clear();
	}
}
