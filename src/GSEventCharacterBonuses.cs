/*
 * Per-class point multiplier tied to an event id, marked obsolete. ByEventID groups every row by
 * event_id into a static dictionary on its first call with a non-empty id. It returns the cached
 * list for a known id, and a new empty list with a warning otherwise. OnClearStaticCache empties
 * the dictionary so the next call regroups.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
[Obsolete("This class is obsolete and has been replaced by GSEventPointRules")]
public class GSEventCharacterBonuses : GSStaticData<GSEventCharacterBonuses>
{
	public int classID;
	public float multiplier;
	public string event_id;

	private static Dictionary<string, List<GSEventCharacterBonuses>> s_ByEventID = new Dictionary<string, List<GSEventCharacterBonuses>>();

	public static List<GSEventCharacterBonuses> ByEventID(string eventID)
	{
		if(data != null && !string.IsNullOrEmpty(eventID))
		{
			// An empty dictionary stands for "not built", so if the table has no rows the grouping
			// runs again on every call.
			if(s_ByEventID.Count <= 0)
			{
				foreach(GSEventCharacterBonuses bonus in data.Values)
				{
					if(s_ByEventID.ContainsKey(bonus.event_id))
					{
						s_ByEventID[bonus.event_id].Add(bonus);
					}
					else
					{
						s_ByEventID.Add(bonus.event_id, new List<GSEventCharacterBonuses>());
						s_ByEventID[bonus.event_id].Add(bonus);
					}
				}
			}

			if(s_ByEventID.ContainsKey(eventID))
			{
				// Returns the cached list itself, so a caller that modifies it changes what later
				// callers get.
				return s_ByEventID[eventID];
			}
			else
			{
				Debug.LogWarning("eventID " + eventID + " was not found!");
			}
		}

		return new List<GSEventCharacterBonuses>();
	}

	protected override void OnClearStaticCache()
	{
		base.OnClearStaticCache();
		
		s_ByEventID.Clear();
	}
}
