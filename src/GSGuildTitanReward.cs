/*
 * Reward items for one titan at one level. GetRewardQuantityChanceItemsForTitan scans the table
 * for the first matching row and flattens each of its up to three item ids through CraftingDB into
 * one list.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using DB;

[Serializable]
public class GSGuildTitanReward : GSStaticData<GSGuildTitanReward>
{
	public int titanID;
	public int level;
	public int itemID_1;
	public int itemID_2;
	public int itemID_3;
	
	public static List<CraftingDB.QuantityChanceItem> GetRewardQuantityChanceItemsForTitan(int titanID, int level)
	{
		List<CraftingDB.QuantityChanceItem> items = new List<CraftingDB.QuantityChanceItem>();
		
		var titanReward = data.Values.Where(x => x.titanID == titanID && x.level == level).FirstOrDefault();
		if(titanReward != null)
		{
			// An item id of 0 marks an empty slot. Each non-zero slot is flattened and appended in
			// slot order: 1, then 2, then 3.
			if(titanReward.itemID_1 != 0)
				items.AddRange(CraftingDB.FlattenItemQC(titanReward.itemID_1));

			if(titanReward.itemID_2 != 0)
				items.AddRange(CraftingDB.FlattenItemQC(titanReward.itemID_2));

			if(titanReward.itemID_3 != 0)
				items.AddRange(CraftingDB.FlattenItemQC(titanReward.itemID_3));
		}

		// Never null; the list is empty when no row matches.
		return items;
	}
}
