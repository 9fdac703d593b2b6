/*
 * Static definition of one status effect: the stat it touches, its flags (beneficial, detrimental,
 * cleansable, stealable, can crit), its display text and the asset and animation names used to
 * show it, plus a stack cap. AllByType builds a map from effect type to ids over the whole table
 * on its first call, then resolves those ids through ByID on every call. FirstByType wraps
 * AllByType. OnClearStaticCache drops the map, so the next lookup rebuilds it. PostRuntimeFill
 * fills the localized text fields from their keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

[Serializable]
public class GSEffectType : GSStaticData<GSEffectType>
{
	public EffectType type;
	public StatType statAffected;
	public bool isBeneficial;
	public bool isDetrimental;
	public bool isCleansable;
	public bool isStealable;
	public bool canCrit;
	public string displayName;
	public string applyFloatingText;
	public string description;
	public string iconImage;
	public string prefab;
	public string prefab2d;
	public string animationIn;
	public string animationTick;
	public string animationOut;
	public string animationFail;
	public string prefabTriggered;
	public string procEffect;
	public PrefabPosition prefabTriggeredPosition;
	public string material;
	public PrefabPosition prefabPosition;
	public int maxStacks = -1;
	public bool canCallOutFailedChances;
	public bool useUnscaledBossHp;

	public string localizedDescription;
	public string localizedDisplayName;
	public string localizedApplyFloatingText;
	
	/// <summary>
	/// Null until AllByType first runs, and null again after OnClearStaticCache, which forces a
	/// rebuild on the next call.
	/// </summary>
	[JsonIgnore]
	static Dictionary<EffectType, List<string>> idsByEffectType = null;

	public static List<GSEffectType> AllByType(EffectType type)
	{
		if(idsByEffectType == null)
		{
			idsByEffectType = new Dictionary<EffectType, List<string>>(data.Count);
			foreach(GSEffectType effectType in data.Values)
			{
				if(!idsByEffectType.ContainsKey(effectType.type))
				{
					idsByEffectType[effectType.type] = new List<string>();
				}
				idsByEffectType[effectType.type].Add(effectType.id);
			}
		}

		// A type with no rows gives null, not an empty list; FirstByType checks for this.
		if(!idsByEffectType.ContainsKey(type))
			return null;

		List<GSEffectType> all = new List<GSEffectType>();
		for(int i = 0; i < idsByEffectType[type].Count; i++)
		{
			// Ids are resolved on each call, and any that ByID cannot find are skipped, so the
			// result may be shorter than the stored id list.
			GSEffectType effectType = ByID(idsByEffectType[type][i]);
			if(effectType != null)
				all.Add(effectType);
		}

		return all;
	}

	public static GSEffectType FirstByType(EffectType type)
	{
		List<GSEffectType> all = AllByType(type);

		if(all != null && all.Count > 0)
			return all[0];
		else
			return null;
	}

	protected override void OnClearStaticCache()
	{
		idsByEffectType = null;
	}

	public override void PostRuntimeFill()
	{
		// Only non-empty keys are localized; an empty key leaves the matching localized field as
		// it was loaded.
		if (!Core.Str.IsEmpty(displayName))
		{
			localizedDisplayName = LocUtil.Localize(displayName);
		}

		if (!Core.Str.IsEmpty(description))
		{
			localizedDescription = LocUtil.Localize(description);
		}

		if (!Core.Str.IsEmpty(applyFloatingText))
		{
			localizedApplyFloatingText = LocUtil.Localize(applyFloatingText);
		}
	}

	[Serializable]
	public enum PrefabPosition
	{
		Transform,
		Overhead,
		MidMarker,
		MidMarkerCameraFacing
	}
}
