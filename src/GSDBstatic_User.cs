/*
 * Lookups over static game tables held in GSStaticData: skill upgrade costs, store events and
 * their items, per-rarity daily hero limits, store items, store sprites, and summon keys and
 * groups. Most tables build a static index from the loaded rows on their first query and keep it
 * until OnClearStaticCache empties it, so the next query rebuilds it from current data. Store
 * events are scheduled: the StoreEvent instances for the current date, each pairing static
 * settings with a GSSchedule, decide whether a GSStoreItems row counts as an event item and
 * whether it is shown. Summon keys name a summon group, and group rows link that group to the
 * characters it can yield.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[System.Serializable]
public class GSSkillUpgrade : GSStaticData<GSSkillUpgrade>
{
	public int rarity;
	public int awakeLvl;
	public int gemItemID;
	public int quantity;
	public int coins;
	public int addKeyID;
	public string overrideCharacterID = Core.Str.EMPTY; // null keys are not supported by json, client library
	public string affinity = Core.Str.EMPTY;
	
	protected override void OnClearStaticCache()
	{
		base.OnClearStaticCache ();
		s_IdsBySignature.Clear();
	}
	
	/// <summary>
	/// Finds the row for the character's next awaken level. A row naming this character comes
	/// first; otherwise a row with no override for the same affinity and rarity is used; null if
	/// neither exists. For example, a character at awaken level 2 matches rows with awakeLvl 3.
	/// </summary>
	public static GSSkillUpgrade GetNextSkillUpgrade(Character character)
	{
		// The index is rebuilt whenever it is empty, which includes after a static cache clear.
		if (s_IdsBySignature.Count <= 0)
			Init();
		// char specific override
		Signature sig = new Signature(character.id,character.affinity,character.rarity,character.awakenedLevel+1);
		if (s_IdsBySignature.ContainsKey(sig))
			return ByID(s_IdsBySignature[sig]);
		// fallback
		Signature sigAffinity = new Signature(null,character.affinity,character.rarity,character.awakenedLevel+1);
		if (s_IdsBySignature.ContainsKey(sigAffinity))
			return ByID(s_IdsBySignature[sigAffinity]);
		
		return null;
	}
	
	/// <summary>
	/// Indexes every row by its Signature; rows with the same signature overwrite each other, so
	/// the last one enumerated wins.
	/// </summary>
	private static void Init()
	{
		s_IdsBySignature = new Dictionary<Signature, string>();
		foreach(GSSkillUpgrade upgrade in data.Values)
		{
			var sig = new Signature(upgrade.overrideCharacterID,upgrade.affinity,upgrade.rarity,upgrade.awakeLvl);
			s_IdsBySignature[sig] = upgrade.id;
		}
	}
	
	// default to no override
	private struct Signature
	{
		string overrideCharacterID;
		string affinity;
		int rarity;
		int awakeLvl;
		
		/// <summary>
		/// Used as a dictionary key through default struct equality, which compares all four fields
		/// by value. An empty override is stored as null so that rows without an override match the
		/// null used by the fallback lookup.
		/// </summary>
		public Signature(string overrideCharacterID, string affinity, int rarity, int awakeLvl)
		{
			this.overrideCharacterID = Core.Str.IsEmpty(overrideCharacterID) ? null : overrideCharacterID;
			this.affinity = affinity;	
			this.rarity = rarity;
			this.awakeLvl = awakeLvl;
		}
	}
	
	private static Dictionary<Signature, string> s_IdsBySignature = new Dictionary<Signature, string>();
}

[System.Serializable]
public class GSStoreEvent : GSEvent<GSStoreEvent>
{
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	public menu_Shop.StoreCategory	storeCategory;
	public int								storeItemID;
	public string							shopButtonOverride;
	/// <summary>
	/// A positive value marks a daily event: GetDailyStoreEvents picks these out, and
	/// GSStoreItems.isVisible checks them per user.
	/// </summary>
	public int         daily;
	
	[System.NonSerializedAttribute]
	private List<GSStoreEventItem>	_items;
	
	/// <summary>
	/// Returns the runtime StoreEvent instances scheduled for the current date, not the static
	/// rows.
	/// </summary>
	public static List<StoreEvent> GetSchedulablesForCurrentDate()
	{
		return GSSchedule.GetSchedulablesForCurrentDate<StoreEvent>();
	}

	public static List<StoreEvent> GetDailyStoreEvents()
	{
		return GetSchedulablesForCurrentDate().Where(x => x.daily > 0).ToList();

	}
	
	protected override void OnClearStaticCache()
	{
		if (_items != null)
		{
			_items.Clear();
			_items = null;
		}
	}
	
	/// <summary>
	/// Store event item rows whose storeEventID equals this event's id, filtered once and cached.
	/// The cache is not serialized, and OnClearStaticCache drops it.
	/// </summary>
	public List<GSStoreEventItem> items
	{
		get
		{
			if (_items == null)
			{
				_items = GSStaticData<GSStoreEventItem>.data.Values.Where(x => x.storeEventID == id).ToList();
			}
			
			return _items;
		}
	}
}

public class StoreEvent : GSStoreEvent, ISchedulable
{
	public StoreEvent() : base() { }

	// ISchedulable implementation
	public GSSchedule schedule { get; set; }

	/// <summary>
	/// Copies the routing fields of the static row with the given id and attaches the schedule that
	/// decides the event's phase.
	/// </summary>
	public static StoreEvent FromStatic(string id, GSSchedule schedule)
	{
		GSStoreEvent staticSettings = GSStaticData<GSStoreEvent>.ByID(id);
		return new StoreEvent()
		{
			id = staticSettings.id,
			storeCategory = staticSettings.storeCategory,
			storeItemID = staticSettings.storeItemID,
			shopButtonOverride = staticSettings.shopButtonOverride,
			daily = staticSettings.daily,
			schedule = schedule
		};
	}

	/// <summary>
	/// Acts only in the main phase. With a store item set, it opens that item's store menu;
	/// otherwise it opens the shop at storeCategory. The pre and post phases do nothing.
	/// </summary>
	public void BadgeClicked()
	{
		switch (schedule.state)
		{
			case ScheduleState.PrePhase:
				break;
			case ScheduleState.MainPhase:
				if (storeItemID > 0)
				{
					OpenStoreEventMenu(this);
				}
				else
				{
					VillageManager.Instance.OpenMenu<menu_Shop>(VillageManager.MenuType.Menu_Shop, (menu_Shop aMenu) => 
					{ 
						aMenu.Setup(storeCategory, false, false, LocalUser.UserResoureType.none); 
					});
				}
				break;
			case ScheduleState.PostPhase:
				break;
		}
	}

	/// <summary>
	/// Visible if at least one of the event's items maps to a store item that StoreDB reports as
	/// visible. Items with unknown IDs are skipped, and an event with no items stays hidden.
	/// </summary>
	public bool BadgeVisible()
	{
		foreach (GSStoreEventItem item in items)
		{
			GSStoreItems storeItem = DB.StoreDB.GetStoreItemFaster(item.storeItemID);
			if (storeItem != null)
			{
				if (DB.StoreDB.IsItemVisible(storeItem))
					return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Logs and does nothing when the event's store item ID does not resolve.
	/// </summary>
	private void OpenStoreEventMenu(StoreEvent storeEvent)
	{		
		GSStoreItems storeItem = DB.StoreDB.GetStoreItem(storeEvent.storeItemID);
		if (storeItem == null)
		{
			Debug.LogError(
			  "listItem_TrackerBadge.OpenStoreEventMenu: Store event with id \"" + storeEvent.id + "\" has an invalid store item id \"" + storeEvent.storeItemID + "\".");
			return;
		}
		
		DB.StoreDB.OpenStoreMenu(storeItem);
	}
	
	public void UpdateNotifications()
	{
		
	}
	
	public void MarkSeen()
	{

	}

	// ISchedulable implementation
	string ISchedulable.Title { get { return Title; } }
	/// <summary>
	/// The explicit ISchedulable members pass through to the same-named members of this class.
	/// </summary>
	string ISchedulable.Desc { get { return Desc; } }
	string ISchedulable.MainBackgroundImage { get { return MainBackgroundImage; } }
	string ISchedulable.ActionButtonImage { get { return ActionButtonImage; } }
	string ISchedulable.InfoTooltipID { get { return InfoTooltipID; } }
	string ISchedulable.RulesTitleText { get { return RulesTitleText; } }
	string ISchedulable.RulesTooltipHeaderText { get { return RulesTooltipHeaderText; } }
	string ISchedulable.RulesTooltipInfoText { get { return RulesTooltipInfoText; } }

}


[System.Serializable]
public class StoreEventProgress
{
	public string		scheduleID;
	public string		eventID;
	/// <summary>
	/// Starts as an empty array rather than null.
	/// </summary>
	public string[]	availableItemIDs = new string[0];
}

[System.Serializable]
public class GSStoreEventItem : GSStaticData<GSStoreEventItem>
{
	public string	storeEventID;
	public int		storeItemID;
	/// <summary>
	/// A positive value shows the item during a non-daily event; for daily events the current
	/// user's availability decides instead, as in GSStoreItems.isVisible.
	/// </summary>
	public int			visibleOverride;
	public string	bonusText;
	public string	bonusBgColor;
	public string	timerBgColor;

	public int	quantitySlashed	= -1;	// quantity on the loota item will be slashed out by this amount.  Based on progress count in GS_StoreData.
	public int	bonusPercent = -1;	// used in the bonus text to total count bonus.  Based on progress count in GS_StoreData.

	// Set the text that will appear next to the count when a user gets the special award
	// based on the progress count represented in GS_StoreData.
	// eg: "+{0}% ROYALE FEST BONUS!"
	public string localizedBonusText
	{
		get
		{
			// Null when there is no text or bonusPercent is still the -1 default; with a value of
			// 25, the number 25 fills the format slot of the localized text.
			if (bonusText == null || bonusPercent < 0)
				return null;

			return LocUtil.Localize(bonusText, bonusPercent);
		}
	}
}

[System.Serializable]
public class GSStoreHeroRarityDayLimit : GSStaticData<GSStoreHeroRarityDayLimit>
{
	public int	rarityID;
	public int	userLvl;
	public int	maxQ;


	private static Dictionary<int, GSStoreHeroRarityDayLimit> s_ByRarity = new Dictionary<int, GSStoreHeroRarityDayLimit>();
	/// <summary>
	/// Lazily indexes rows by rarityID and keeps the first row seen for each rarity. Returns null
	/// when the table is not loaded or the rarity has no row.
	/// </summary>
	public static GSStoreHeroRarityDayLimit ByRarity(int rarity)
	{
		if (data != null)
		{
			if (s_ByRarity.Count <= 0)
			{
				foreach (GSStoreHeroRarityDayLimit dayLimit in data.Values)
				{
					if (!s_ByRarity.ContainsKey(dayLimit.rarityID))
						s_ByRarity.Add(dayLimit.rarityID, dayLimit);
				}
			}
			
			if (s_ByRarity.ContainsKey(rarity))
				return s_ByRarity[rarity];
		}
		
		return null;
	}

	protected override void OnClearStaticCache ()
	{
		base.OnClearStaticCache ();
		s_ByRarity.Clear();
	}
}

[System.Serializable]
public class GSStoreItems : GSStaticData<GSStoreItems>
{
	public string	name;
	public string	displayName;
	public int		craftingID;
	public int		tabID;
	public int		order;
	public string	image;
	public string	frontImage;
	public string	desc;
	public int        descQuantity;
	public string	bgColor = Core.Str.EMPTY;
	public string	previewBGColor = Core.Str.EMPTY;
	public int		reqKey;
	public int		hideKey;
	public int		limit;
	public string	bannerTxt;
	public int		visible;
	public int		IAPID;
	public int		hideStoreItemID;
	public bool		useTextDescriptionPopup;

	public bool     villagePopupAllowed;
	public int      villagePopupReqKey;

	private static Dictionary<int, GSStoreItems> byIAPId = new Dictionary<int, GSStoreItems>();
	private static Dictionary<int, List<GSStoreItems>> byTabId =  new Dictionary<int, List<GSStoreItems>>();

	protected override void OnClearStaticCache ()
	{
		byIAPId.Clear();
		byTabId.Clear();
	}

	/// <summary>
	/// Indexed once by IAPID, keeping the first row for each ID, so rows whose IAPID is 0 collapse
	/// to one entry. A miss is logged and returns null.
	/// </summary>
	public static GSStoreItems ByIAPId(int IAPId)
	{
		if (GSStaticData<GSStoreItems>.data != null)
		{
			if (byIAPId.Count <= 0)
			{
				foreach (GSStoreItems i in GSStaticData<GSStoreItems>.data.Values)
				{
					if (!byIAPId.ContainsKey(i.IAPID))
						byIAPId.Add(i.IAPID, i);
				}
			}

			if (byIAPId.ContainsKey(IAPId))
				return byIAPId[IAPId];

			Debug.LogError("store Item IAP id " + IAPId + " was not found!");
		}

		return null;
	}

	/// <summary>
	/// Groups all rows by tabID, in the table's enumeration order, on first use. Returns the cached
	/// list itself, so changing it changes later results; returns null for an unknown tab or an
	/// unloaded table.
	/// </summary>
	public static List<GSStoreItems> ByTabId(int tabId)
	{
		if (GSStaticData<GSStoreItems>.data != null)
		{
			if (byTabId.Count <= 0)
			{
				foreach (GSStoreItems i in GSStaticData<GSStoreItems>.data.Values)
				{
					if (byTabId.ContainsKey(i.tabID))
					{
						byTabId[i.tabID].Add(i);
					}
					else
					{
						byTabId.Add(i.tabID, new List<GSStoreItems>());
						byTabId[i.tabID].Add(i);
					}
				}
			}

			if (byTabId.ContainsKey(tabId))
				return byTabId[tabId];
		}
		return null;
	}

	/// <summary>
	/// Parses the string id on every read; int.Parse throws if the id is not an integer.
	/// </summary>
	public int	ID			{ get { return int.Parse(id); } }

	public string localizedDisplayName
	{
		get
		{
			return LocUtil.Localize(displayName);
		}
	}

	public string localizedBannerText
	{
		get
		{
			return LocUtil.Localize(bannerTxt);
		}
	}

	public string localizedDescription
	{
		get
		{
			return LocUtil.Localize(desc);
		}
	}

	/// <summary>
	/// Per-instance cache filled by isStoreEventItem and kept out of serialization.
	/// </summary>
	[System.NonSerialized]
	private bool	_isStoreEventItem;
	[System.NonSerialized]
	private bool	_isStoreEventItemInitialized;
	[System.NonSerialized]
	private StoreEvent	_storeEvent;
	[System.NonSerialized]
	private GSStoreEventItem	_storeEventItem;

	/// <summary>
	/// Worked out once per instance: scans today's main-phase store events and records the event
	/// and the item whose storeItemID equals this ID. The break leaves only the inner loop, so if
	/// several events list the item, the last one scanned is kept. Nothing resets the flag, so
	/// later schedule changes are not seen.
	/// </summary>
	public bool isStoreEventItem
	{
		get
		{
			if (!_isStoreEventItemInitialized)
			{
				_isStoreEventItemInitialized = true;

				IEnumerable <StoreEvent> storeEvents = GSSchedule.GetSchedulablesForCurrentDate<StoreEvent>().Where(x => x.schedule.state == ScheduleState.MainPhase);

				if (storeEvents == null)
					return false;

				foreach (StoreEvent storeEvent in storeEvents)
				{
					// Crash reports have shown "storeEvent.items" as null, so be defensive here:
					if (storeEvent.items == null) continue;

					foreach (GSStoreEventItem storeEventItem in storeEvent.items)
					{
						if (storeEventItem.storeItemID == ID)
						{
							_isStoreEventItem = true;
							_storeEvent = storeEvent;
							_storeEventItem = storeEventItem;
							break;
						}
					}
				}
			}

			return _isStoreEventItem;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public StoreEvent storeEvent
	{
		get
		{
			if (isStoreEventItem)
				return _storeEvent;
			
			return null;
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public GSStoreEventItem storeEventItem
	{
		get
		{
			if (isStoreEventItem)
				return _storeEventItem;
			
			return null;
		}
	}

	/// <summary>
	/// Event items follow the event's rules: daily events use the current user's availability
	/// check, others use visibleOverride. Plain items use the visible flag, where any nonzero value
	/// means shown.
	/// </summary>
	public bool isVisible
	{
		get
		{
			if (isStoreEventItem)
			{
				if (storeEvent.daily > 0)
				{
					return BlitzHelper.currentUser.IsStoreEventItemAvailable(_storeEvent, _storeEventItem);
				}
				else
				{
					return _storeEventItem.visibleOverride > 0;
				}
			}

			return visible != 0;
		}
	}

	/// <summary>
	/// Seconds left in the owning event's schedule, or -1 when the item belongs to no main-phase
	/// event.
	/// </summary>
	public float GetTimeLeft()
	{
		if (storeEvent != null)
		{
			return (float)storeEvent.schedule.timeRemaining.TotalSeconds;
		}
		return -1;
	}
	
	/// <summary>
	/// Both outputs start as null, and only the one for the running platform is looked up: Android
	/// uses the Android table and every other platform uses the iOS one. IAPID 0 means there is no
	/// purchase. A record with an empty productID is logged and returned as null.
	/// </summary>
	public void GetIAPData(out GSIAPDataIOS iosIAP, out GSIAPDataAndroid droidIAP)
	{
		iosIAP = null;
		droidIAP = null;
		if (IAPID == 0)
			return;
		
		if (Application.platform == RuntimePlatform.Android)
		{
			droidIAP = DB.StoreDB.GetAndroidIAP(IAPID);
			Debug.Assert(
						droidIAP != null,
						Core.Str.Build("GSStoreItems.GetIAPData() ", this.name, " could not find Android IAP ", IAPID.ToString()));
			
			if (Core.Str.IsEmpty(droidIAP.productID))
			{
				Debug.LogError(
						Core.Str.Build(
							"GSStoreItems.GetIAPData() ", 
							this.name, 
							" Android IAP ", 
							IAPID.ToString(), 
							" has not product ID"));
				
				droidIAP = null;
			}
			
		}
		else
		{
			iosIAP = DB.StoreDB.GetIOSIAP(IAPID);
			Debug.Assert(
					iosIAP != null,
					Core.Str.Build("GSStoreItems.GetIAPData() ", this.name, " could not find iOS IAP ", IAPID.ToString()));
			
			if (Core.Str.IsEmpty(iosIAP.productID))
			{
				Debug.LogError(
						Core.Str.Build(
							"GSStoreItems.GetIAPData() ", 
							this.name, 
							" iOS IAP ", 
							IAPID.ToString(), 
							" has not product ID"));
				
				iosIAP = null;
			}
		}
	}
}

[System.Serializable]
public class GSStoreItemsprite : GSStaticData<GSStoreItemsprite>
{
	public int priority;
	public ItemCategory	category;
	public int	rarity;
	public int	itemID;
	public int	currencyType;

	/// <summary>
	/// Rows are tried in table enumeration order, and the first one that applies is returned. Rows
	/// of another category are skipped, and a row with a nonzero itemID applies only to the item
	/// with that ID; any other awaken gem row only to its rarity, currency row only to its currency
	/// type. Returns null when no row applies.
	/// </summary>
	public static GSStoreItemsprite GetSprite(GSItem item)
	{
		ItemCategory itemCategory = (ItemCategory)item.category;
		// sprites are matched by ID first because the sprites are sorted by priority
		foreach (GSStoreItemsprite s in GSStaticData<GSStoreItemsprite>.data.Values)
		{			
			if (s.category != itemCategory)
				continue;
			
			if (s.itemID != 0)
			{
				if (s.itemID == item.ID)
					return s;
			}
			else
			{
				switch (itemCategory)
				{
				case ItemCategory.awakeGem:
					if (s.rarity == item.rarity)
						return s;
					continue;
					
				case ItemCategory.GiveCurrency:
					if (s.currencyType == DB.ItemDB.CurrencyType(item.ID))
						return s;
					continue;
				}
				
				return s;
			}
		}
		
		return null;
	}

}

[System.Serializable]
public class GSSummonGroup : GSStaticData<GSSummonGroup>
{
	/// <summary>
	/// Several rows share one summonGroupID, each pairing that group with one characterID, a
	/// chanceWeight and a hero piece range.
	/// </summary>
	public string summonGroupID;
	public string characterID;
	public float chanceWeight;
	public int	heroPiecesMin;
	public int	heroPiecesMax;
	public int	owningCondition;
	
	/// <summary>
	/// Returns the first row with the given group ID, not the whole group; logs and returns null
	/// when none matches.
	/// </summary>
	public static GSSummonGroup BySummonGroupID(string summonGroupID)
	{
		if (data == null)
			return null;
		
		foreach (GSSummonGroup s in data.Values)
		{
			if (s.summonGroupID == summonGroupID) return s;
		}
		
		Debug.LogError(tableName + ": could not find summonGroupID \"" + summonGroupID + "\"");
		return null;
	}
	
	/// <summary>
	/// Resolves the item to its summon key and collects the character of every row in that key's
	/// group. Rows naming unknown characters are logged and skipped. Returns null when the item is
	/// not a summon key, and an empty list when the group has no rows.
	/// </summary>
	public static List<GSCharacter> CharactersForItemID(int itemID)
	{
		var summonKey = GSSummonKey.ByItemID(itemID);
		if (summonKey == null)
		{
			Debug.LogError("itemID " + itemID + " is not a SummonKey");
			return null;
		}
		
		string summonGroupID = summonKey.summonGroupID;
		var chars = new List<GSCharacter>();
		foreach(GSSummonGroup summon in GSSummonGroup.data.Values)
		{
			if (summon.summonGroupID == summonGroupID)
			{
				var ch = GSStaticData<GSCharacter>.ByID(summon.characterID);
				if (ch != null)
				{
					chars.Add(ch);
				}
				else
				{
					Debug.LogError("GSSummonGroup lists an invalid characterID: " + summon.characterID);
				}
			}
		}
		
		return chars;
	}
	
	/// <summary>
	/// Same path as CharactersForItemID, but returns the group rows themselves; null when the item
	/// is not a summon key.
	/// </summary>
	public static List<GSSummonGroup> GetSummonGroupsForItemID(int itemID)
	{
		var retval = new  List<GSSummonGroup>();
		var summonKey = GSSummonKey.ByItemID(itemID);
		if (summonKey == null)
		{
			Debug.LogError("itemID " + itemID + " is not a SummonKey");
			return null;
		}
		
		var summonGroup = GSSummonGroup.BySummonGroupID(summonKey.summonGroupID);
		foreach (GSSummonGroup summon in GSSummonGroup.data.Values)
		{
			if (summon.summonGroupID == summonGroup.summonGroupID)
			{
				retval.Add(summon);
			}
		}
		
		return retval;
	}
	
	/// <summary>
	/// Every row that lists the character, across all groups; an empty list when there are none.
	/// </summary>
	public static List<GSSummonGroup> GetSummonGroupsForCharacterID(string characterID)
	{
		var retval = new  List<GSSummonGroup>();
		foreach (GSSummonGroup summon in GSSummonGroup.data.Values)
		{
			if (summon.characterID == characterID)
			{
				retval.Add (summon);
			}
		}
		return retval;
	}

}

[System.Serializable]
public class GSSummonKey : GSStaticData<GSSummonKey>
{
	public int		itemID;
	public int		storeItem;
	public string	summonGroupID;
	public float	commonChance;		// % * 1000
	public float	rareChance;			// % * 1000
	public float	veryRareChance;		// % * 1000
	public float	epicChance;			// % * 1000
	public float	legendaryChance;	// % * 1000
	public string	prefabName;			// Multiple ItemSummonKeyModels.prefab s could share this same option, naming must be '[prefabName]KeyEncasedModel.prefab'
	public int		hidden;
	public int		sortOrder;

	
	private static Dictionary<int, GSSummonKey> s_ByItemID = new Dictionary<int, GSSummonKey>();
	/// <summary>
	/// Indexed by itemID on first use, with later rows overwriting earlier rows that share an
	/// itemID. Returns null without logging when the table is not loaded, and logs a miss
	/// otherwise.
	/// </summary>
	public static GSSummonKey ByItemID(int itemID)
	{
		if (s_ByItemID.Count <= 0)
		{
			if (data == null)
				return null;
			
			s_ByItemID = new Dictionary<int, GSSummonKey>(data.Count);
			foreach (GSSummonKey summonKey in data.Values)
			{
				s_ByItemID[summonKey.itemID] = summonKey;
			}
		}
		
		if (s_ByItemID.ContainsKey(itemID))
		{
			return s_ByItemID[itemID];
		}
		Debug.LogError("itemID " + itemID + " was not found!");
		return null;
	}
	
	/// <summary>
	/// Collects the keys whose group contains the character, each key only once, ordered by the
	/// character's group rows and then by key table order.
	/// </summary>
	public static List<GSSummonKey> KeysThatSummonHero(string characterID)
	{
		List<GSSummonKey> ret = new List<GSSummonKey>();
		List<GSSummonGroup> groups = GSSummonGroup.GetSummonGroupsForCharacterID(characterID);
		foreach (GSSummonGroup group in groups)
		{
			foreach (GSSummonKey key in GSSummonKey.data.Values)
			{
				if (Core.Str.Equals(key.summonGroupID, group.summonGroupID))
				{
					if (!ret.Contains(key))
						ret.Add (key);
				}
			}
		}
		return ret;
	}
	
	
	protected override void OnClearStaticCache ()
	{
		base.OnClearStaticCache ();
		s_ByItemID.Clear();
	}
}
