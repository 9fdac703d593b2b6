/*
 * Describes a progression event loaded from JSON, including its texts, tooltip IDs and daily
 * action limits. Integer flags and hex colour strings are stored in private fields and read
 * through properties that convert them to bool and Color. Goals are fetched by this event's id and
 * can be split into personal and shared lists, each sorted by requiredCount ascending. A
 * per-instance dictionary indexes goals by id; it is built on the first lookup and emptied when
 * the static cache clears.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class GSProgressionEvent : GSEvent<GSProgressionEvent>
{
	public enum ProgressionType { xp, item, summon, bounty, pvp_kills }
	public enum SharedProgressionType { guild, world }

	public ProgressionType progressionType;
	public SharedProgressionType sharedProgressionType;
	public int maxDailyActions;
	public float dailyActionPeriod;
	public int progressionId;
	public int progressionAltId;
	public string resourceName;
	public string sharedRewardTitle;
	public string belowTitleText;
	public string belowTitleTooltipID;
	public string sharedRewardTooltipID;
	public string actionButtonText;
	public string dailyActionsRemainingText;
	public string dailyActionsTimerText;
	public string dailyActionsTooltipID;
	public string dailyActionsExceededTooltipID;
	public string dailyActionsAutoTooltipID;
	public string resourceTooltipID;
	/// <summary>
	/// Flags arrive as integers; the bool properties below treat only 1 as true, so 0 or any other
	/// value reads false.
	/// </summary>
	[JsonProperty("resourceSpritesFitInParent")]
	private int m_ResourceSpritesFitInParent;
	[JsonProperty("actionButtonHasFX")]
	private int m_ActionButtonHasFX;
	[JsonProperty("titleBannerColor")]
	private string m_TitleBannerColor = string.Empty;
	[JsonProperty("personalProgressBarColor")]
	private string m_PersonalProgressBarColor = string.Empty;
	[JsonProperty("sharedProgressBarColor")]
	private string m_SharedProgressBarColor = string.Empty;

	[JsonIgnore] public bool resourceSpritesFitInParent { get { return m_ResourceSpritesFitInParent == 1; } }
	[JsonIgnore] public bool actionButtonHasFX { get { return m_ActionButtonHasFX == 1; } }
	/// <summary>
	/// Each read parses the hex string again; nothing is cached.
	/// </summary>
	[JsonIgnore] public Color TitleBannerColor { get { return ColorConstants.FromHex(m_TitleBannerColor); } }
	[JsonIgnore] public Color PersonalProgressBarColor { get { return ColorConstants.FromHex(m_PersonalProgressBarColor); } }
	[JsonIgnore] public Color SharedProgressBarColor { get { return ColorConstants.FromHex(m_SharedProgressBarColor); } }

	#region Goals

	[JsonIgnore]
	public List<GSProgressionEventGoal> goals
	{
		// Re-queried on every access, so each call to the goal methods below repeats the lookup by
		// event id.
		get { return GSProgressionEventGoal.ByProgressionEventID(id); }
	}

	public List<GSProgressionEventGoal> GetSortedPersonalGoals()
	{
		// FindAll returns a new list, so sorting it leaves the goals result untouched. goalType
		// must match "personal" exactly, including case.
		List<GSProgressionEventGoal> result = goals.FindAll(goal => goal.goalType == "personal");
		result.Sort((x, y) => x.requiredCount.CompareTo(y.requiredCount));
		return result;
	}

	public List<GSProgressionEventGoal> GetSortedSharedGoals()
	{
		List<GSProgressionEventGoal> result = goals.FindAll(goal => goal.goalType == "shared");
		result.Sort((x, y) => x.requiredCount.CompareTo(y.requiredCount));
		return result;
	}

	[JsonIgnore] private Dictionary<string, GSProgressionEventGoal> m_GoalsByID = new Dictionary<string, GSProgressionEventGoal>();

	public GSProgressionEventGoal GetGoalDataByID(string goalID)
	{
		// An empty dictionary triggers a rebuild, so an event with no goals rebuilds on every call
		// and then returns null.
		if (m_GoalsByID.Count <= 0)
		{
			CreateGoalDictionary();
		}
		GSProgressionEventGoal result = null;
		m_GoalsByID.TryGetValue(goalID, out result);
		return result;
	}

	private void CreateGoalDictionary()
	{
		m_GoalsByID = new Dictionary<string, GSProgressionEventGoal>();
		foreach (GSProgressionEventGoal goal in goals)
		{
			// Add throws if two goals share an id.
			m_GoalsByID.Add(goal.id, goal);
		}
	}
	protected override void OnClearStaticCache()
	{
		base.OnClearStaticCache();
		// After this, the next GetGoalDataByID call rebuilds the index from the current goal data.
		m_GoalsByID.Clear();
	}
	#endregion
}
