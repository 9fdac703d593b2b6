using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class GSEventPointRules : GSStaticData<GSEventPointRules>
{
	/// <summary>
	/// invalid is what OperatorConverter returns for a value it cannot parse.
	/// </summary>
	public enum Operator {invalid = -1, add, subtract, multiply, divide, pre_multiply, post_multiply };

	public enum RuleType
	{
		/// <summary>
		/// Invalid is what RuleTypeConverter returns for a value it cannot parse.
		/// </summary>
		Invalid = -1,

		/* General Rules */
		EnemiesKilled = 0,      // How many monsters did you kill in this Battle? 		Parameter: (null)
		HeroSurvives = 1,       // The Hero can not die even if their HP is 0 			Parameter: (null)
		
		/* Hero Rules */
		HasHero = 2,            // The Party must contain this specific Hero 			Parameter: Hero classID
		
		/* Enemy Rules */
		AffinityKilled = 3,     // You can only be rewarded for killing Enemies of this Affinity 	Parameter: Affinity name
		RarityKilled = 4,       // You can only be rewarded for killing Enemies of this Rarity 		Parameter: Rarity int
		RaceKilled = 5,         // You can only be rewarded for killing Enemies of this Race 		Parameter: Race name
		/// <summary>
		/// Enum.Parse also accepts numeric strings, so renumbering these values changes how numeric
		/// data is read.
		/// </summary>
		BrawlTier = 6,          //Unused. Keep this or you risk breaking stuff! 						Parameter: Tier int

		/* Extension of Rules named at the start */
		HasAffinity = 7,		//Determines that one or more of the characters on the team must have the specified affinity
		HasRarity = 8,			//Determines that one or more of the characters on the team must have the specified rarity
		HasRace = 9,			//Determines that one or more of the characters on the team must have the specified race

		BattleDifficulty = 10,	//You can only be rewarded if the enemies reach this Battle Difficlty or higher 			Paramater: Battle Difficulty

		TrophyCountExponential = 11, //Adds (int) for every (value) trophies in band
	}

	[JsonProperty("event_id")]
	string m_EventID = string.Empty;

	/// <summary>Parameter: Operator</summary>
	[JsonProperty("operation")]
	[JsonConverter(typeof(OperatorConverter))]
	Operator m_Operation;

	/// <summary>Parameter: See Rules>CalcEnemyRewardMultiplier</summary>
	[JsonProperty("rule")]
	[JsonConverter(typeof(RuleTypeConverter))]
	RuleType m_Rule;
	
	/// <summary>Parameter: See Rules>CalcEnemyRewardMultiplier</summary>
    [JsonProperty("variable")]
    int m_IntVariable;

	/// <summary>Parameter: See Rules>CalcEnemyRewardMultiplier</summary>
	[JsonProperty("strVar")]
	string m_StringVariable = string.Empty;

	/// <summary>Parameter: Amount for Operator; Amount for Add, 0.10f for Point Multiplier, etc.</summary>
	[JsonProperty("value")]
	float m_Value;

	[JsonIgnore]
	public string EventID
	{
		get { return m_EventID; }
	}

	[JsonIgnore]
	public Operator Operation
	{
		get { return m_Operation; }
	}

	[JsonIgnore]
	public RuleType Rule
	{
		get { return m_Rule; }
	}

	[JsonIgnore]
	public int IntVariable
	{
		get { return m_IntVariable; }
	}

	[JsonIgnore]
	public string StringVariable
	{
		get { return m_StringVariable; }
	}

	[JsonIgnore]
	public float Value
	{
		get { return m_Value; }
	}

	static Dictionary<string, List<GSEventPointRules>> s_ByEventID = new Dictionary<string, List<GSEventPointRules>>();

	protected override void OnClearStaticCache()
	{
		base.OnClearStaticCache();

		s_ByEventID.Clear();
	}

	/// <summary>
	/// Gets a collection of entries based on the specified EventID.
	/// </summary>
	public static List<GSEventPointRules> ByEventID(string eventID)
	{
		// eventID must not be null, because Dictionary.TryGetValue throws on a null key. A found
		// list is the cached instance, and an unknown id gives a fresh empty list.
		Dictionary<string, List<GSEventPointRules>> eventIdMapping = GetEventIdMapping();
		List<GSEventPointRules> outputValue = null;
		if(eventIdMapping.TryGetValue(eventID, out outputValue))
		{
			return outputValue;
		}

		return new List<GSEventPointRules>();
	}

	/// <summary>
	/// This runs lazily, so the mapping is built on first enumeration, not at the call. Rules come
	/// out in stored order. A type listed twice yields the same rule twice. Nothing is yielded for
	/// an unknown event or an empty ruleTypes.
	/// </summary>
	public static IEnumerable<GSEventPointRules> GetEventRulesByType(string eventID, params RuleType[] ruleTypes)
	{
		Dictionary<string, List<GSEventPointRules>> eventIdMapping = GetEventIdMapping();
		List<GSEventPointRules> outputValue = null;
		if(eventIdMapping.TryGetValue(eventID, out outputValue))
		{
			foreach(GSEventPointRules rule in outputValue)
			{
				foreach(var ruleType in ruleTypes)
				{
					if(rule.Rule == ruleType)
					{
						yield return rule;
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates the event ID to value mapping lazily.
	/// </summary>
	static Dictionary<string, List<GSEventPointRules>> GetEventIdMapping()
	{
		// With no rule rows the mapping stays empty and is rebuilt on every lookup.
		if(s_ByEventID.Count <= 0)
		{
			CreateEventIdMapping();
		}

		return s_ByEventID;
	}

	/// <summary>
	/// Iterates over all data, mapping it into a dictionary for easier lookup later
	/// </summary>
	static void CreateEventIdMapping()
	{
		// Rules that share an event id are grouped in the enumeration order of data.
		s_ByEventID = new Dictionary<string, List<GSEventPointRules>>();
		foreach(KeyValuePair<string, GSEventPointRules> epr in data)
		{
			List<GSEventPointRules> rules = null;
			if(!s_ByEventID.TryGetValue(epr.Value.EventID, out rules))
			{
				rules = new List<GSEventPointRules>();
				s_ByEventID[epr.Value.EventID] = rules;
			}

			rules.Add(epr.Value);
		}
	}

	/// <summary>
	/// The result is "&lt;name&gt; x&lt;value&gt;", so a value of 1.5 prints as "&lt;name&gt;
	/// x1.5". Any other rule type logs a warning and returns an empty string.
	/// </summary>
	public string GetBonusText()
	{
		switch(m_Rule)
		{
			case RuleType.HasHero:
				GSCharacter hero = GSCharacter.ByClassID(m_IntVariable);
				string heroName = Core.Str.Build(hero.localizedDisplayName, " ", hero.localizedName);
				return string.Format("{0} x{1}", heroName, m_Value);

			case RuleType.HasAffinity:
				string affinity = LocUtil.LocalizeEnum(m_StringVariable);
				return string.Format("{0} x{1}", affinity, m_Value);

			case RuleType.HasRarity:
				// m_IntVariable is used directly as an index into localizeRarityIDSuffix.
				string rarity = LocUtil.LocalizeEnum(GSCharacter.localizeRarityIDSuffix[m_IntVariable]);
				return string.Format("{0} x{1}", rarity, m_Value);

			case RuleType.HasRace:
				string race = LocUtil.Localize("Data_GSCharacter_race_" + m_StringVariable);
				return string.Format("{0} x{1}", race, m_Value);

			case RuleType.EnemiesKilled:
			case RuleType.HeroSurvives:
			default:
				Debug.LogWarningFormat("Unsupported rule type for character bonus text: {0}", m_Rule);
				return string.Empty;
		}
	}

	/// <summary>
	/// True if any battle in the zone matches. A zone with no battles gives false.
	/// </summary>
	public static bool ZoneMatchesRule(int zoneID, List<GSEventPointRules> rules)
	{
		List<DB.BattleDB.BattleDBItem> zoneBattles = DB.BattleDB.GetBattlesInZone(zoneID, -1);
		foreach(DB.BattleDB.BattleDBItem battle in zoneBattles)
		{
			if(BattleMatchesRules(battle.ID, rules))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Any single enemy meeting any single rule is enough, so rules combine as OR. An empty rule
	/// list gives false. Enemy ids that ByID does not resolve are skipped.
	/// </summary>
	public static bool BattleMatchesRules(int battleID, List<GSEventPointRules> rules)
	{
		int rulesCount = rules.Count;
		if(rulesCount == 0)
		{
			return false;
		}

		List<GSBattleEnemy> enemies = GSBattleEnemy.ByBattleID(battleID);
		int enemyCount = enemies.Count;
		for (int i = 0; i < enemyCount; i++)
		{
			GSCharacter enemy = GSCharacter.ByID(enemies[i].enemyID);
			if (enemy != null)
			{
				for (int j = 0; j < rulesCount; ++j)
				{
					if (EnemyMatchesRule(rules[j], enemy))
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Only the three *Killed rule types can match. Every other type gives false, so a rule such as
	/// HasHero never makes a battle match.
	/// </summary>
	public static bool EnemyMatchesRule(GSEventPointRules rule, GSCharacter enemy)
	{
		switch(rule.m_Rule)
		{
			case RuleType.AffinityKilled:
				return Core.Str.Equals(enemy.affinity, rule.m_StringVariable);

			case RuleType.RaceKilled:
				return Core.Str.Equals(enemy.race, rule.m_StringVariable);

			case RuleType.RarityKilled:
				return enemy.rarity == rule.m_IntVariable;

			default:
				return false;
		}
	}

	public class RuleTypeConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
			return objectType == typeof(RuleType);
        }

        /// <summary>
        /// Accepts an enum name or a numeric string, case-sensitive. A number outside the defined
        /// values still parses. Anything else, including a null token, logs a warning and becomes
        /// Invalid.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
			try
			{
				return (RuleType)Enum.Parse(typeof(RuleType), reader.Value.ToString());
			}
			catch
			{
				Debug.LogWarningFormat("Unable to convert RuleType {0} while deserializing GSEventPointRules", reader.Value);
				return RuleType.Invalid;
			}
        }

        /// <summary>
        /// Writes the name. An undefined numeric value is written as its digits, and a value that
        /// fails the cast is written as an empty string.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
			try
			{
				RuleType ruleType = (RuleType)value;
				writer.WriteValue(ruleType.ToString());
			}
			catch
			{
				writer.WriteValue(string.Empty);
			}
        }
    }

	public class OperatorConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
			return objectType == typeof(Operator);
        }

        /// <summary>
        /// Parses the same way as RuleTypeConverter, falling back to Operator.invalid.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
			try
			{
				return (Operator)Enum.Parse(typeof(Operator), reader.Value.ToString());
			}
			catch
			{
				Debug.LogWarningFormat("Unable to convert Operator {0} while deserializing GSEventPointRules", reader.Value);
				return Operator.invalid;
			}
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
			try
			{
				Operator operation = (Operator)value;
				writer.WriteValue(operation.ToString());
			}
			catch
			{
				writer.WriteValue(string.Empty);
			}
        }
    }
}
