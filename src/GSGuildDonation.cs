/*
 * Donation reward per item rarity: guild points and a coin amount. ByRarity indexes the table by
 * rarity, cast to int, on its first call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class GSGuildDonation : GSStaticData<GSGuildDonation>
{
	/// <summary>
	/// Don't use a byte here! Should match Item.Rarity
	/// </summary>
	public float rarity;
	public float points;
	public long coinReward;

	
	static Dictionary<int, GSGuildDonation> s_ByRarity = new Dictionary<int, GSGuildDonation>();

	public static GSGuildDonation ByRarity(int rarity)
	{
		if(data != null)
		{
			if(s_ByRarity.Count <= 0)
			{
				foreach(GSGuildDonation sig in data.Values)
				{
					// The float rarity is truncated, so 2.0 and 2.5 both become key 2. A second
					// row with the same key makes Add throw.
					s_ByRarity.Add((int)sig.rarity, sig);
				}
			}
			
			if(s_ByRarity.ContainsKey(rarity))
			{
				return s_ByRarity[rarity];
			}
			else
			{
				Debug.LogError("Rarity " + rarity + " was not found!");
			}
		}
		
		// Returns null when the table is not loaded or the rarity is missing.
		return null;
	}
	
	protected override void OnClearStaticCache()
	{
		base.OnClearStaticCache();
		
		s_ByRarity.Clear();
	}
}
