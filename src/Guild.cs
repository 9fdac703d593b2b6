/*
 * Holds the client's model of the player's guild: a copy of the server GuildInfo, members, chat
 * messages and the titan's static data. PopulateFromGuildInfo builds the copy, taking the guild
 * level from the highest titan level when a titan list is present. SetMembers rebuilds the member
 * list, and SetChatMessages parses JSON strings and appends them. Static helpers map server rank
 * numbers to GuildRank, rank names, and the next rank up or down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Guild
{
	public ServerObjects.GuildInfo			 guildInfo;
	public Dictionary<int, bool>			 TitansUnlocked;
	public List<GuildMember>				 Members;
	public List<GuildChatMessage>            Messages = new List<GuildChatMessage>();
	/// <summary>
	/// Static data for the guild's titan, looked up by class ID.
	/// </summary>
	public GSCharacter						 Titan;

    /// <summary>
    /// Scalar fields are copied into a new GuildInfo, but titanList and guildMembers are assigned
    /// by reference, so a change to them through either object is seen by both.
    /// </summary>
    public void PopulateFromGuildInfo(ServerObjects.GuildInfo info)
    {
        guildInfo = new ServerObjects.GuildInfo();
        guildInfo.guildID = info.guildID;
        guildInfo.numMembers = info.numMembers;
        guildInfo.guildType = info.guildType;
        guildInfo.name = info.name;
        guildInfo.guildTitanID = info.guildTitanID;
        guildInfo.currentTitanDBID = info.currentTitanDBID;
        guildInfo.currentTitanLvl = info.currentTitanLvl;
        guildInfo.currentTitanExp = info.currentTitanExp;
        guildInfo.currentTitanExpAtLastChest = info.currentTitanExpAtLastChest;
        guildInfo.description = info.description;
        guildInfo.minPlayerLevel = info.minPlayerLevel;
        guildInfo.language = info.language;
        guildInfo.flag = info.flag;
        guildInfo.flagColour = info.flagColour;
        // titanList must be assigned before GetHighestTitanLevel runs, since that reads
        // guildInfo.titanList. Example: titan levels 3 and 7 give a level of 7.
        guildInfo.titanList = info.titanList;
        guildInfo.level = info.titanList != null ? GetHighestTitanLevel() : info.level;

        guildInfo.guildMembers = info.guildMembers;
        Titan = GSCharacter.ByClassID(info.guildTitanID);
    }

	public void RefreshTitanData(int id)
	{
		Titan = GSCharacter.ByClassID(id);
	}

	/// <summary>
	/// Starts at 1, so an empty list, or one whose levels are all below 1, gives 1. Null entries
	/// are skipped. guildInfo.titanList must be non-null.
	/// </summary>
	public int GetHighestTitanLevel()
	{
		int result = 1;
		foreach (ServerObjects.TitanListData data in guildInfo.titanList.Values)
		{
			if (data != null)
			{
				result = Mathf.Max(result, data.level);
			}
		}

		return result;
	}

	/// <summary>
	/// Returns null when members haven't been set or no member matches; with duplicate IDs, the
	/// first match is returned.
	/// </summary>
	public GuildMember GetGuildMemberByID(int id)
	{
		if (Members != null)
		{
			return Members.Where(x => x.PlayerID == id).FirstOrDefault();
		}
		else
		{
			return null;
		}
	}

	public void SetMembers(ServerObjects.GuildMemberEntry[] entries)
	{
		// The existing list object is reused, so holders of it see the new contents.
		if (Members != null)
		{
			Members.Clear();
		}
		else
		{
			Members = new List<GuildMember>();
		}

		for (int i = 0; i < entries.Length; i++)
		{
			GuildMember member = new GuildMember();
			member.Populate(entries[i]);
			Members.Add(member);
		}
	}

	/// <summary>
	/// Null strings and strings that fail to parse are skipped, with parse errors logged. Messages
	/// are appended rather than replaced, so passing the same strings twice stores them twice.
	/// </summary>
	public void SetChatMessages(string[] messages)
	{
        for (int i = 0; i < messages.Length; i++)
        {
            GuildChatMessage message = null;
			if (messages[i] != null)
				{
                    try
                    {
                        message = Newtonsoft.Json.JsonConvert.DeserializeObject<GuildChatMessage>(messages[i]);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("<color=green>[GUILD]<-- </color> could not parse chat message: " + messages[i] + "\nerror: " + e);
                    }
                    if (message != null)
                    {
                        Debug.Log("[GUILD] message received, contents " + message.msg);
                        Messages.Add(message);

                    }
                }
        }
	}

	/// <summary>
	/// Maps the server's numeric rank, from 1000 for leader down to 100, to GuildRank; unknown
	/// numbers become Goblin.
	/// </summary>
	public static GuildRank GetIntToRank(int rank)
	{
		switch (rank)
		{
		case 1000:
			return GuildRank.GuildLeader;
		case 900:
			return GuildRank.ViceLeader;
		case 800:
			return GuildRank.Officer;
		case 550:
			return GuildRank.KeyMaster;
		case 540:
			return GuildRank.Reaper;
		case 530:
			return GuildRank.Scaleguard;
		case 520:
			return GuildRank.Mercenary;
		case 510:
			return GuildRank.Lancer;
		case 500:
			return GuildRank.Scholar;
		case 100:
			return GuildRank.Goblin;
		default:
			return GuildRank.Goblin;
		}
	}

	public static string GetRankNameForRank(int rank)
	{
		string tag = "Invalid";

		// The int is cast straight to GuildRank rather than mapped through GetIntToRank. Any value
		// matching none of the listed cases gets the Goblin name, so "Invalid" is never returned.
		switch ((GuildRank)rank)
		{
			case GuildRank.GuildLeader:
				tag = I2.Loc.ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_GuildLeader.ToUpper();
				break;
			case GuildRank.ViceLeader:
				tag = I2.Loc.ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_ViceLeader.ToUpper();
				break;
			case GuildRank.Officer:
				tag = I2.Loc.ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Officer.ToUpper();
				break;
			case GuildRank.KeyMaster:
				tag = I2.Loc.ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_KeyMaster.ToUpper();
				break;
			case GuildRank.Reaper:
				tag = I2.Loc.ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Reaper.ToUpper();
				break;
			case GuildRank.Scaleguard:
				tag = I2.Loc.ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Scaleguard.ToUpper();
				break;
			case GuildRank.Mercenary:
				tag = I2.Loc.ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Mercenary.ToUpper();
				break;
			case GuildRank.Lancer:
				tag = I2.Loc.ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Lancer.ToUpper();
				break;
			case GuildRank.Scholar:
				tag = I2.Loc.ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Scholar.ToUpper();
				break;
			default:
				tag = I2.Loc.ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Goblin.ToUpper();
				break;
		}

		return tag;
	}

	/// <summary>
	/// Steps one rank up the ladder Goblin, Scholar, Lancer, Mercenary, Scaleguard, Reaper,
	/// KeyMaster, Officer, ViceLeader, GuildLeader. GuildLeader stays GuildLeader, and unlisted
	/// values give Scholar.
	/// </summary>
	public static GuildRank GetNextHigherRank(GuildRank currentRank)
	{
		switch(currentRank)
		{
		case GuildRank.Goblin:
			return GuildRank.Scholar;
		case GuildRank.Scholar:
			return GuildRank.Lancer;
		case GuildRank.Lancer:
			return GuildRank.Mercenary;
		case GuildRank.Mercenary:
			return GuildRank.Scaleguard;
		case GuildRank.Scaleguard:
			return GuildRank.Reaper;
		case GuildRank.Reaper:
			return GuildRank.KeyMaster;
		case GuildRank.KeyMaster:
			return GuildRank.Officer;
		case GuildRank.Officer:
			return GuildRank.ViceLeader;
		case GuildRank.ViceLeader:
			return GuildRank.GuildLeader;
		case GuildRank.GuildLeader:
			return GuildRank.GuildLeader;
		default:
			return GuildRank.Scholar;
		}
	}

	/// <summary>
	/// The reverse step: Goblin stays Goblin, and unlisted values also give Scholar.
	/// </summary>
	public static GuildRank GetNextLowerRank(GuildRank currentRank)
	{
		switch(currentRank)
		{
		case GuildRank.Goblin:
			return GuildRank.Goblin;
		case GuildRank.Scholar:
			return GuildRank.Goblin;
		case GuildRank.Lancer:
			return GuildRank.Scholar;
		case GuildRank.Mercenary:
			return GuildRank.Lancer;
		case GuildRank.Scaleguard:
			return GuildRank.Mercenary;
		case GuildRank.Reaper:
			return GuildRank.Scaleguard;
		case GuildRank.KeyMaster:
			return GuildRank.Reaper;
		case GuildRank.Officer:
			return GuildRank.KeyMaster;
		case GuildRank.ViceLeader:
			return GuildRank.Officer;
		case GuildRank.GuildLeader:
			return GuildRank.ViceLeader;
		default:
			return GuildRank.Scholar;
		}
	}
}

public class GuildMember
{
	public int       PlayerID;
	public string    Username;
	public int       Level;
	public int       Experience;
	public int       TitanPoints;
	public GuildRank MemberRank;
	public long      lastActiveTime;
	public int       avatarId;
	public int       guildPointsDonated;
	public int       lifetimePointsDonated;
    public int       eventScore;

	public void Populate(ServerObjects.GuildMemberEntry entry)
	{
		PlayerID = entry.userID;
		Username = entry.username;
		Level = entry.level;
		Experience = entry.exp;
		avatarId = entry.avatarClassID;
		// Turns the server's time-since-active into an absolute timestamp. Example: a current
		// value of 1000 and timeSinceActive of 300 give 700.
		lastActiveTime = DBTimeHelper.GetCurrentDBTimestamp() - entry.timeSinceActive;
		guildPointsDonated = entry.guildPointsDonated;
		lifetimePointsDonated = entry.lifetimePointsDonated;
		// Uses the server-number mapping, so unknown rank numbers become Goblin. TitanPoints is
		// not set here.
		MemberRank = Guild.GetIntToRank(entry.rank);
        eventScore = entry.eventScore;
	}
}

/// <summary>
/// Newtonsoft fills these public fields from each chat JSON string in SetChatMessages.
/// </summary>
public class GuildChatMessage 
{
    public int msgNum;
    public int userID;
    public string username;
    public string msg;
    public long ts;
}
