/*
 * Static schedule rows describe timed events with optional pre and post phases around a main
 * window. The class filters rows for the current user by level, key, A/B group and date, then
 * turns each row into a schedulable object by reflection. The event_type name is resolved to a
 * Type whose public static IDExists and FromStatic methods are invoked, and the result is cached
 * by row id. Lookup caches by item id and linking id fill lazily from data and are emptied
 * together in OnClearStaticCache. Phase properties read the current database time on every access,
 * so their values move as time passes.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using System.Linq;
using System;
using System.Reflection;



#region GSSchedule
/// <summary>
/// Listed in time order; the state property returns the first one whose upper boundary the current
/// time has not yet reached.
/// </summary>
public enum ScheduleState
{
	Future,
	PrePhase,
	MainPhase,
	PostPhase,
	Ended
}

[System.Serializable]
public class GSSchedule : GSStaticData<GSSchedule>
{
	#region enums
	/// <summary>
	/// GetSchedulable(GSSchedule) passes the member's ToString() to System.Type.GetType, so each
	/// name used by data must resolve there as a type name.
	/// </summary>
	public enum EventType
	{
		misc,
		ChallengeEvent,
		InvasionEvent,
		BountyEvent,
		ProgressionEvent,
		StoreEvent,
		News,
		ArenaChallengeEvent,
		Mail,
		ReadoutEvent,
		LeaderboardEvent,
		RewardEvent,
		DiceEvent,
		TieredGacha,
		TournamentEvent,
		SharedRewardEvent,
		ExpEvent,
	}
	#endregion

	/// <summary>
	/// Built on the first ByScheduleItemID call; for a duplicate scheduleItemID the first row met
	/// in data wins.
	/// </summary>
	private static Dictionary<string, GSSchedule> byScheduleItemID = new Dictionary<string, GSSchedule>();
	/// <summary>
	/// Keyed by the row's id, not scheduleItemID, and holds one instance per row whatever type was
	/// requested first.
	/// </summary>
	private static Dictionary<string, ISchedulable> s_CachedSchedulables = new Dictionary<string, ISchedulable>();
	private static string s_LowLevelSuffix;

	public static string LowLevelSuffix
	{
		get
		{
			// Cached only once a non-null value is read; a null result is looked up again on the
			// next access.
			if (s_LowLevelSuffix == null)
			{
				s_LowLevelSuffix = GSProperties.ByIdAsString("schedule low level suffix");
			}
			return s_LowLevelSuffix;
		}
	}


	public static List<T> GetSchedulablesForCurrentDate<T>() where T : class, ISchedulable
	{
		DateTime now = DBTimeHelper.GetCurrentDBDateTime();
		return GetSchedulablesForDateRange<T>(now, now);
	}
	
	/// <summary>
	/// Passing true makes hudBadgeVisibleLevel replace the minPlayerLevel check, so badges can show
	/// before the event is playable.
	/// </summary>
	public static List<ISchedulable> GetSchedulablesForTrackerBadges()
	{
		DateTime now = DBTimeHelper.GetCurrentDBDateTime();
		return GetSchedulablesForDateRange<ISchedulable>(now, now, true);
	}

	public static List<ISchedulable> GetSchedulablesForCurrentDate()
	{
		return GetSchedulablesForCurrentDate<ISchedulable>();
	}

	public static List<T> GetSchedulablesForDateRange<T>(DateTime start, DateTime end) where T : class, ISchedulable
	{
		return GetSchedulablesForDateRange<T>(start, end, false);
	}
	
	public static List<T> GetSchedulablesForDateRange<T>(DateTime start, DateTime end, bool includeEarlyHudBadges) where T : class, ISchedulable
	{
		var tempList = new List<T>();
		// Without a current user, level checks use level 1 and no key is held.
		int userLevel = BlitzHelper.currentUser != null ? BlitzHelper.currentUser.GetLevel() : 1;
		string abTestGroup = BlitzPlayerPrefs.GetString("abTest", null);
		
		//return all schedules with valid date ranges for current time
		foreach(GSSchedule schedule in data.Values)
		{
			if (includeEarlyHudBadges)
			{
				// hudBadgeVisibleLevel defaults to 0, so a row with no value passes at any level.
				if (schedule.hudBadgeVisibleLevel > userLevel) continue;
			}
			else 
			{
				// minPlayerLevel defaults to -1; any value of 0 or below means no lower bound, and
				// maxPlayerLevel below follows the same rule.
				if (schedule.minPlayerLevel > 0)
				{
					if (userLevel < schedule.minPlayerLevel) continue;
				}
			}
			if(schedule.maxPlayerLevel > 0) {
				if(userLevel > schedule.maxPlayerLevel) continue;
			}
			
			// A keyRequired of 0 or below needs no key; otherwise a missing user fails the check.
			if(schedule.keyRequired > 0)
			{
				if(BlitzHelper.currentUser == null || ! BlitzHelper.currentUser.HasKey(schedule.keyRequired)) continue;
			}
			// A row with a null group matches every player; a row with a group matches only the
			// same stored "abTest" string.
			if(schedule.abTestGroup != null && abTestGroup != schedule.abTestGroup)
			{
				continue;
			}
			// A row is kept only when isDateWithin accepts start or end, so the range's two
			// endpoints are tested against the row's extended window.
			if(!schedule.isDateWithin(start) && !schedule.isDateWithin(end))
			{
				continue;
			}
			// The as-cast drops instances that are not a T, and rows whose reflection lookup fails
			// return null and are skipped too.
			var phase = GetSchedulable(schedule) as T;
			if(phase == null) continue;
			
			tempList.Add(phase);
		}
		
		//order by priority to ensure any overlapping schedules are handled correctly
		tempList = tempList.OrderBy(x => -x.schedule.priority).ToList();
		
		// The sort is by descending priority, and OrderBy is stable, so rows of equal priority
		// keep their order from data.
		return tempList;
	}
	
	public static List<ISchedulable> GetSchedulablesForDateRange(DateTime start, DateTime end)
	{
		return GetSchedulablesForDateRange<ISchedulable>(start, end);
	}


	public static GSSchedule ByScheduleItemID(string itemID)
	{
		if (data != null)
		{
			// Count doubles as the built flag, so when data has no rows the scan is repeated on
			// every call.
			if (byScheduleItemID.Count <= 0)
			{
				foreach (GSSchedule staticData in data.Values)
				{
					if (!byScheduleItemID.ContainsKey(staticData.scheduleItemID))
					{
						byScheduleItemID.Add(staticData.scheduleItemID, staticData);
					}
				}
			}
			if (byScheduleItemID.ContainsKey(itemID))
			{
				return byScheduleItemID[itemID];
			}
			Debug.LogWarning("schedule item " + itemID + " was not found!");
		}

		return null;
	}

	/// <summary>
	/// Returns an empty string when the item is unknown; for a known item it returns linkingId,
	/// which may itself be null.
	/// </summary>
	public static string GetMasterEventID(string eventID)
	{
		GSSchedule schedulable = ByScheduleItemID(eventID);
		if (schedulable == null)
		{
			return string.Empty;
		}
		return schedulable.linkingId;
	}

	/// <summary>
	/// The type must match exactly, so subclasses of T are not found; the first hit in priority
	/// order wins, else default(T).
	/// </summary>
	public static T GetPhase<T>(ScheduleState state) where T : ISchedulable
	{
		foreach(ISchedulable item in GetSchedulablesForCurrentDate())
		{
			if(item.GetType() == typeof(T) && item.schedule.state == state)
			{
				return (T)item;
			}
		}

		return default(T);
	}

	public static List<T> GetPhaseAll<T>(ScheduleState state) where T : ISchedulable
	{
		List<T> list = new List<T>();
		foreach(ISchedulable item in GetSchedulablesForCurrentDate())
		{
			if(item.GetType() == typeof(T) && item.schedule.state == state)
			{
				list.Add((T)item);
			}
		}
		
		return list;
	}
	

	
	/// <summary>
	/// Example: start Mon 12:00, end Tue 12:00, prePhaseHours 24, postPhaseHours 6 gives a window
	/// from Sun 12:00 to Tue 18:00.
	/// </summary>
	public bool isDateWithin(DateTime dateTime)
	{
		DateTime preStart = start.AddHours(-prePhaseHours);
		DateTime postEnd = end.AddHours(postPhaseHours);
		return GameUtil.isDateWithin(dateTime, preStart, postEnd);
	}
	
	
	//-----
	// db fields
	public string scheduleItemID;
	public EventType event_type;
	public System.DateTime start;
	public System.DateTime end;
	public float prePhaseHours;
	public float postPhaseHours;
	public int minPlayerLevel = -1;
	public int maxPlayerLevel = -1;
	public int hudBadgeVisibleLevel;
	/// <summary>
	/// Only a value of 1 makes PostRuntimeFill localize the before and after HUD texts.
	/// </summary>
	public int showsHudBadge = 1;
	public int prePhaseStoryId = -1;
	public int storyId = -1;
	public int postPhaseStoryId = -1;
	public string badgeLoc;
	public string badgeColor;
	public string hudBefore;
	public string localizedHudBefore;
	public string hudDuring;
	public string hudAfter;
	public string localizedHudAfter;
	public string hudIcon;
	public string region;
	public string abTestGroup;
	public int keyRequired;
	public bool isPersonal;
	public float personalHoursAfterInstall;
	public float personalDurationHours;
	public int pvpTierRequired;
	public string hasCharacter;
	public string doesNotHaveCharacter;
	public float priority;
	public bool enabled;
	public string linkingId;

	#region gsschedule specific
	/// <summary>
	/// Maps a linking id to its list of schedulables; the empty list is stored before filling, and
	/// every caller gets the same list object.
	/// </summary>
	private static Dictionary<string, List<ISchedulable>> s_ByLinkID = new Dictionary<string, List<ISchedulable>>();
	private static Dictionary<string, GSSchedule> s_ByItemID = new Dictionary<string, GSSchedule>();

	
	/// <summary>
	/// Emptying these caches makes every lookup rebuild from data; LowLevelSuffix is not reset
	/// here.
	/// </summary>
	protected override void OnClearStaticCache()
	{
		byScheduleItemID.Clear();
		s_CachedSchedulables.Clear();
		s_ByLinkID.Clear();
		s_ByItemID.Clear();
	}
	
	/// <summary>
	/// typeof(T) is used instead of event_type, but since the cache is keyed by row id, a row
	/// already built under another type returns that instance.
	/// </summary>
	public static T GetSchedulable<T>(GSSchedule schedulable) where T : class, ISchedulable
	{
		return GetSchedulable(schedulable, typeof(T)) as T;
	}

	public static T GetSchedulableByItem<T>(string scheduleID) where T : class, ISchedulable
	{
		GSSchedule schedule = ByItemID(scheduleID);
		if(schedule != null)
		{
			return GetSchedulable<T>(schedule);
		}
		Debug.LogError("GSSchedule.GetSchedulable() Could not find schedulable for id " + scheduleID);
		return default(T);
	}

	public static ISchedulable GetSchedulable(GSSchedule schedulable)
	{
		string typeStr = schedulable.event_type.ToString();
		Type eventType = System.Type.GetType(typeStr);
		if(eventType == null)
		{
			Debug.LogError("GSSchedule.GetSchedulable() " + schedulable.id + " has invalid type " + typeStr);
			return null;
		}
		
		return GetSchedulable(schedulable, eventType);
	}
	
	public static ISchedulable GetSchedulableByItem(string scheduleID)
	{
		GSSchedule schedule = ByItemID(scheduleID);
		if(schedule != null)
		{
			return GetSchedulable(schedule);
		}
		Debug.LogError("GSSchedule.GetSchedulable() Could not find schedulable for id " + scheduleID);
		return null;
	}
	
	public static ISchedulable GetSchedulable(GSSchedule schedulable, Type eventType)
	{
		string staticId = schedulable.scheduleItemID;
		// A cache hit returns the stored instance even when eventType differs from the type it was
		// built with.
		if (!s_CachedSchedulables.ContainsKey(schedulable.id))
		{
			MethodInfo method = eventType.GetMethod("IDExists", BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.Public);
			Debug.Assert(method != null, "GSSchedule.GetSchedulable() " +
				schedulable.id + " of type " + eventType + " does not contain a definition for IDExists()");
			// IDExists gets the scheduleItemID; if it is missing or returns false nothing is
			// cached, so the reflection runs again on later calls.
			if (method != null && (bool)method.Invoke(null, new object[]{staticId}))
			{
				MethodInfo from_static = eventType.GetMethod("FromStatic", BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.Public);
				Debug.Assert(from_static != null, "GSSchedule.GetSchedulable() " +
					schedulable.id + " of type " + eventType + " does not contain a definition for FromStatic()");
				if (from_static != null)
				{
					// FromStatic receives both the scheduleItemID and the row itself.
					ISchedulable instance = (ISchedulable)from_static.Invoke(null, new object[]{staticId, schedulable});
					s_CachedSchedulables.Add(schedulable.id, instance);
					
					return instance;
				}
			}
		}
		else
		{
			return s_CachedSchedulables[schedulable.id];
		}
		return null;
	}

	public static List<ISchedulable> ByLinkID(string linkID)
	{
		if (Str.IsEmpty(linkID))
		{
			return new List<ISchedulable>(); // return empty list if linkID passed in param is null
		}

		List<ISchedulable> list; // return list 

		if (s_ByLinkID.TryGetValue(linkID, out list)) 
		{
			return list;
		}
		
		list = new List<ISchedulable>();
		s_ByLinkID.Add(linkID, list);

		foreach(GSSchedule gsSchedule in GSStaticData<GSSchedule>.data.Values)
		{
			if(Str.Equals(gsSchedule.linkingId, linkID))
			{
				ISchedulable schedulable = GSSchedule.GetSchedulable(gsSchedule);
				
				if(schedulable != null)
				{
					list.Add(schedulable);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Only hits are cached; an unknown id rescans all of data on each call and, unlike
	/// ByScheduleItemID, logs nothing.
	/// </summary>
	public static GSSchedule ByItemID(string itemID)
	{
		if (Str.IsEmpty(itemID)) 
		{
			return null; // return null if param is empty
		}
		GSSchedule staticData; // field to return
		if (s_ByItemID.TryGetValue(itemID, out staticData)) 
		{
			return staticData;
		}
		foreach(GSSchedule gsSchedule in GSStaticData<GSSchedule>.data.Values)
		{
			if(Str.Equals(gsSchedule.scheduleItemID, itemID))
			{
				s_ByItemID.Add(itemID, gsSchedule);
				return gsSchedule;
			}
		}
		return null;
	}
	#endregion

	/// <summary>
	/// Each boundary starts its own phase. Example: start 10:00, end 14:00, pre 2, post 1 gives
	/// 07:59 Future, 08:00 PrePhase, 10:00 MainPhase, 14:00 PostPhase, 15:00 Ended.
	/// </summary>
	public ScheduleState state {
		get {
			DateTime now = DBTimeHelper.GetCurrentDBDateTime();
			DateTime preStart = start.AddHours(-prePhaseHours);
			DateTime postEnd = end.AddHours(postPhaseHours);
			
			if(now < preStart)
			{
				return ScheduleState.Future;
				
			} 
			else if(now < start)
			{
				return ScheduleState.PrePhase;
				
			} 
			else if(now < end)
			{
				return ScheduleState.MainPhase;
				
			}
			else if(now < postEnd)
			{
				return ScheduleState.PostPhase;
				
			}
			return ScheduleState.Ended;
		}
	}

	public TimeSpan timeRemaining
	{
		get
		{
			// Current time is read again after state is computed, so the two readings may differ
			// slightly.
			if(state != ScheduleState.MainPhase) return TimeSpan.Zero;

			return end - DBTimeHelper.GetCurrentDBDateTime();
		}
	}
	
	public TimeSpan timeTillStart
	{
		get
		{
			if(state != ScheduleState.PrePhase) return TimeSpan.Zero;
			
			return start - DBTimeHelper.GetCurrentDBDateTime();
		}
	}
	
	public TimeSpan TimeElapsed
	{
		get
		{
			if(state != ScheduleState.MainPhase) return TimeSpan.Zero;
			// Works out to now minus start. Example: start 10:00, end 14:00, now 11:00 gives 4h
			// minus 3h remaining, 1h.
			return end - start - timeRemaining;
		}
	}

	/// <summary>
	/// A bound of 0 or below is no bound, as in the list filter.
	/// </summary>
	public bool UserMeetsLevelRequirements()
	{
		// Dereferences currentUser directly, whereas the list filter falls back to level 1 when no
		// user exists.
		int userLevel = BlitzHelper.currentUser.GetLevel();
		return (minPlayerLevel <= 0 || userLevel >= minPlayerLevel) && (maxPlayerLevel <= 0 || userLevel <= maxPlayerLevel);
	}

	/// <summary>
	/// Pre and post texts come from PostRuntimeFill and stay null unless showsHudBadge is 1; the
	/// main-phase text is hudDuring unlocalized, with {timeRemaining} replaced by whole seconds
	/// formatted as days, hours, minutes and seconds.
	/// </summary>
	public string iconText {
		get {
			switch(state)
			{
				case ScheduleState.PrePhase: return localizedHudBefore;
				case ScheduleState.MainPhase: 
					return hudDuring != null ? hudDuring.Replace("{timeRemaining}", TimeStringConverter.SecToString((int)timeRemaining.TotalSeconds, TimeStringConverter.timeFormat.dayHourMinSec_Letters)) : null;
				case ScheduleState.PostPhase: return localizedHudAfter;
			}
			return null;
		}
	}

	public int StoryId
	{
		get
		{
			switch(state)
			{
			case ScheduleState.PrePhase:
				return prePhaseStoryId;
			case ScheduleState.MainPhase:
				return storyId;
			case ScheduleState.PostPhase:
				return postPhaseStoryId;
			// Future and Ended fall back to the main storyId; each story id defaults to -1.
			default:
				return storyId;
			}
		}
	}

	public string DescSuffix
	{
		get {
			switch(state)
			{
			// Future and Ended both get the empty suffix, the same as the main phase.
			case ScheduleState.PrePhase: return "_Pre";
			case ScheduleState.MainPhase: return String.Empty;
			case ScheduleState.PostPhase: return "_Post";
			}
			return String.Empty;
		}
	}

	public override void PostRuntimeFill()
	{
		if (showsHudBadge == 1)
		{
			localizedHudBefore = LocUtil.Localize(hudBefore);
			localizedHudAfter = LocUtil.Localize(hudAfter);
		}
	}
}
#endregion
