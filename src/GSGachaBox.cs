/*
 * Display settings for a gacha box that is linked to a store item. IsGachaBox or ByStoreItemID
 * builds a static map from StoreItem to box id on first use. OnClearStaticCache empties it so that
 * it is rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class GSGachaBox : GSStaticData<GSGachaBox>
{
	public string Image;
	public int StoreItem;
	public int Resettable;
	public string Chest;
	public string GachaHeaderText;
	public string BelowChestText;
	public string AboveButtonText;
	public string bannerColorHex;
	public string backgroundColorHex;
	public string backgroundImage;
	
	public bool tabVisible;
	public string tabName;
	public string tabIcon;
	public float tabSortOrder;
	
	static Dictionary<int, string> s_IdByStoreItemID = new Dictionary<int, string>();

	public static bool IsGachaBox(int storeItemID)
	{
		if(s_IdByStoreItemID.Count <= 0)
		{
			Initialize();
		}

		return s_IdByStoreItemID.ContainsKey(storeItemID);
	}

	public static GSGachaBox ByStoreItemID(int storeItemID)
	{
		if(s_IdByStoreItemID.Count <= 0)
		{
			Initialize();
		}

		if(s_IdByStoreItemID.ContainsKey(storeItemID))
		{
			// An unknown store item logs an error and returns null; IsGachaBox is the quiet check
			// to use before calling this.
			return data[s_IdByStoreItemID[storeItemID]];
		}

		Debug.LogError("GSGachaBox.ByStoreItemID: Cannot find gacha box for store item with id \"" + storeItemID + "\".");
		return null;
	}

	static void Initialize()
	{
		s_IdByStoreItemID = new Dictionary<int, string>(data.Count);
		foreach(GSGachaBox gachaBox in data.Values)
		{
			// Assignment through the indexer means that two boxes sharing a StoreItem do not
			// throw: the later one in enumeration order replaces the earlier one.
			s_IdByStoreItemID[gachaBox.StoreItem] = gachaBox.id;
		}
	}

	protected override void OnClearStaticCache()
	{
		base.OnClearStaticCache();

		s_IdByStoreItemID.Clear();
	}
}
