/*
 * Each row is one item and quantity inside a gacha box. ByGachaBoxID groups row ids by BoxID on
 * first use, then on each call builds a new list of those rows sorted by sortOrder through
 * CompareTo.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class GSGachaList : GSStaticData<GSGachaList>, IComparable<GSGachaList>
{
	public string BoxID;
	public int ItemID;
	public int Quantity;
	
	public bool rare;

	public int sortOrder;

	static Dictionary<string, List<string>> s_IdsByGachaBoxID = new Dictionary<string, List<string>>();
    
    /// <summary>
	/// Gets all gacha lists for a specific gacha box id.
	/// </summary>
	/// <returns>A collection of GSGachaList objects. Empty if there are none.</returns>
	/// <param name="gachaBoxID">The ID of the gacha box to use.</param>
	public static List<GSGachaList> ByGachaBoxID(string gachaBoxID)
	{
		if(s_IdsByGachaBoxID.Count <= 0)
		{
			Initialize();
		}
		
		if(s_IdsByGachaBoxID.ContainsKey(gachaBoxID))
		{
			// A fresh list is built on each call, so sorting it leaves the cached ids untouched
			// and callers can change the result freely.
			List<GSGachaList> gachaLists = new List<GSGachaList>(s_IdsByGachaBoxID[gachaBoxID].Count);
			for(int i = 0; i < s_IdsByGachaBoxID[gachaBoxID].Count; i++)
			{
				gachaLists.Add(data[s_IdsByGachaBoxID[gachaBoxID][i]]);
			}

			// List.Sort is not stable, so rows with equal sortOrder can come back in any order.
			gachaLists.Sort();

			return gachaLists;
		}
		
		Debug.LogError("GSGachaList.ByGachaBoxID: Cannot find gacha list for gacha box with id \"" + gachaBoxID + "\".");
		// An unknown box logs an error but returns an empty list, not null.
		return new List<GSGachaList>();
	}

	public int CompareTo(GSGachaList other)
	{
		// A null other sorts after this row.
		if(other == null)
			return -1;
		
		return sortOrder.CompareTo(other.sortOrder);
	}

	static void Initialize()
	{
		s_IdsByGachaBoxID = new Dictionary<string, List<string>>(data.Count);
		foreach(GSGachaList gachaList in data.Values)
		{
			if(!s_IdsByGachaBoxID.ContainsKey(gachaList.BoxID))
			{
				s_IdsByGachaBoxID.Add(gachaList.BoxID, new List<string>());
			}
			
			s_IdsByGachaBoxID[gachaList.BoxID].Add(gachaList.id);
		}
	}

	protected override void OnClearStaticCache()
	{
		base.OnClearStaticCache();
		
		s_IdsByGachaBoxID.Clear();
	}
}
