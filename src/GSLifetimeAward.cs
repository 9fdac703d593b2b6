/*
 * Wraps lifetime award rows that are deserialized from JSON into private fields. Public read-only
 * properties expose them, turning colour hex strings into colours and text keys into localized
 * strings. The effect prefab is loaded from an asset bundle on first access and then kept. Awards
 * are grouped by linking ID in a lazily built static dictionary. The group lookup and the rank
 * lookup both read this dictionary, which keeps each group in table order.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GSLifetimeAward : GSStaticData<GSLifetimeAward>
{
	[JsonProperty ("linkingID")]
	private string m_LinkingID = string.Empty;

	[JsonProperty ("iconImage")]
	private string m_IconImage = string.Empty;

	[JsonProperty ("backgroundImage")]
	private string m_BackgroundImage = string.Empty;

	[JsonProperty ("fxPrefab")]
	private string m_FxPrefab = string.Empty;
	
	[JsonProperty ("minRank")]
	private int m_MinRank = 0;

	[JsonProperty ("rankTextColor")]
	private string m_RankTextColor = string.Empty;

	[JsonProperty ("shortText")]
	private string m_ShortText = string.Empty;

	[JsonProperty ("nameText")]
	private string m_NameText = string.Empty;

    [JsonProperty ("descriptionText")]
	private string m_DescriptionText = string.Empty;

	// properties

	public string LinkingID
	{
		get { return m_LinkingID; }
	}

	public string IconImage
	{
		get { return m_IconImage; }
	}

	public string BackgroundImage
	{
		get { return m_BackgroundImage; }
	}

	/// <summary>
	/// Parses the stored hex string on every access.
	/// </summary>
	public Color RankTextColor
	{
		get { return ColorConstants.FromHex(m_RankTextColor); }
	}

	public int MinRank
	{
		get { return m_MinRank; }
	}

	/// <summary>
	/// Localizes on every access, so the result follows the current language.
	/// </summary>
	public string LocalizedShortText
	{
		get { return LocUtil.Localize(m_ShortText); }
	}

	public string LocalizedName
	{
		get { return LocUtil.Localize(m_NameText); }
	}

	public string LocalizedDescription
	{
		get { return LocUtil.Localize(m_DescriptionText); }
	}

	[System.NonSerialized]
	private GameObject m_FxPrefabObject = null;

	public GameObject FxPrefab
	{
		get 
		{
			// A missing or failed load leaves the field null, so the next access tries to load
			// again.
			if (m_FxPrefabObject == null)
			{
                m_FxPrefabObject = string.IsNullOrEmpty(m_FxPrefab) ? null : DMBundleUtil.LoadAsset<GameObject>(m_FxPrefab);
			}

			return m_FxPrefabObject;
		}
	}

	/// <summary>
	/// Returns all awards with the specified linking ID, in order defined by the 'data' file
	/// </summary>
	public static IEnumerable<GSStaticData> GetAwardsByLinkingID(string linkingID)
	{
		List<GSLifetimeAward> awards = null;
		if (ByLinkingID.TryGetValue(linkingID, out awards))
		{
			for (int i = 0; i < awards.Count; i++)
			{
				yield return awards[i];
			}
		}
	}

	/// <summary>
	/// Picks the award with the smallest MinRank that is still at or above the rank, so MinRank
	/// acts as the worst rank the award covers. With MinRanks 10, 50 and 100, rank 30 gives the 50
	/// award and rank 120 gives null.
	/// </summary>
	public static GSLifetimeAward GetAwardForRank(string linkingID, int rank)
	{
		List<GSLifetimeAward> awards = null;
		GSLifetimeAward bestMatch = null;
		if (ByLinkingID.TryGetValue(linkingID, out awards))
		{
			for (int i = 0; i < awards.Count; i++)
			{
				if (rank <= awards[i].MinRank)
				{
					if (bestMatch == null || awards[i].MinRank < bestMatch.MinRank)
					{
						bestMatch = awards[i];
					}
				}
			}
		}
		return bestMatch;
	}

	#region static

	private static Dictionary<string, List<GSLifetimeAward>> s_ByLinkingID;
		
	/// <summary>
	/// Built once on first access, grouping every row by its linking ID in table order. It is not
	/// rebuilt if the table changes later.
	/// </summary>
	private static Dictionary<string, List<GSLifetimeAward>> ByLinkingID
	{
		get
		{
			if (s_ByLinkingID == null)
			{
				s_ByLinkingID = new Dictionary<string, List<GSLifetimeAward>>();
				foreach (var keyValue in data)
				{
					List<GSLifetimeAward> list = null;
					if (!s_ByLinkingID.TryGetValue(keyValue.Value.LinkingID, out list))
					{
						list = new List<GSLifetimeAward>();
						s_ByLinkingID.Add(keyValue.Value.LinkingID, list);
					}
					list.Add(keyValue.Value);
				}
			}
			return s_ByLinkingID;
		}
	}

	#endregion

}
