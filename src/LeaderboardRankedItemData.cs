/*
 * Builds event leaderboard rows for ScrollBox2. EventRankedItemData carries either a player or a
 * guild entry plus the event ID, and names listItem_EventLeaderboard as its view. Setup decides
 * the row kind, then fills the name, avatar or guild banner, points, rank, rank change, medals and
 * highlights, and rebuilds the reward list for the row's rank. It caches the data, the user and
 * the guild ID so that the profile and guild buttons can act later. The guild button fetches that
 * guild from the server before opening the members menu.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[Serializable]
public class EventRankedItemData : ScrollBox2DataSource
{
	public ServerObjects.LeaderboardUser user;
	public ServerObjects.LeaderboardGuild guild;
	public string eventID = string.Empty;
	public bool showRewards = true;

	/// <summary>
	/// Position of the entry in the list, taken from the user when present and otherwise from the
	/// guild.
	/// </summary>
	public int index
	{
		get
		{
			return user != null ? user.index : guild.index;
		}
	}

	public Type ListItemType()
	{
		return typeof(listItem_EventLeaderboard);
	}
}

public class listItem_EventLeaderboard : MonoBehaviour, ScrollBox2ListItem<EventRankedItemData>
{
	[SerializeField, FormerlySerializedAs("rankingText")] private Text m_RankingText;						// Item that displays the users ranking
	[SerializeField, FormerlySerializedAs("txtRankingChange")] private Text m_RankingChangeText;				// Item that displays the rank change for the player
	[SerializeField, FormerlySerializedAs("username")] private Text m_UsernameText;							// username text
	[SerializeField] private SpriteSwapper m_TrophyImage;																// trophy image that depends on the kind of event
	[FormerlySerializedAs("trophyCount")] [SerializeField] private Text m_TrophyCountText;															// trophy amount image for the current user.
	[SerializeField] private TooltipButton m_TrophyTooltip;														// tooltip for the trophy image
	[FormerlySerializedAs("rowBackground")] [SerializeField] private Image m_RowBackground;					// image that displays if this is an odd/even row, changes the color.
	[FormerlySerializedAs("rankIconGold")] [SerializeField] private Image m_RankIconGold;						// image of the medal that corrsponds to the rank
	[FormerlySerializedAs("rankIconSilver")] [SerializeField] private Image m_RankIconSilver;					// ""
	[FormerlySerializedAs("rankIconBronze")] [SerializeField] private Image m_RankIconBronze;					// ""
	[FormerlySerializedAs("playerBackground")] [SerializeField] private Image m_PlayerBackground;				// image that displays the player background if the player has at least 1 trophy.
	[FormerlySerializedAs("rankChangeArrowUp")] [SerializeField] private Image m_RankChangeArrowUp;				// image that adds an up arrow if the player ranks up
	[FormerlySerializedAs("rankChangeArrowDown")] [SerializeField] private Image m_RankChangeArrowDown;			// image that adds a down arrow if a player ranks down
	[FormerlySerializedAs("rankNoChange")] [SerializeField] private Image m_RankNoChange;						// image that allows a dash op show if there was no rank change.
	[FormerlySerializedAs("userPvpTierIcon")] [SerializeField] private SpriteSwapper m_UserPvpTierIcon;			// image thag shows whee we are within the PVP dungeon tiers, not used as of 2018-08-16.
	[FormerlySerializedAs("trophyDeltaImage")] [SerializeField] private GameObject m_TrophyDeltaImage;			// trophy gain/loss for the player
	[FormerlySerializedAs("rewardList")] [SerializeField] private Transform m_RewardList;						// parent area where the list of rewards is populated into

	[SerializeField] private SpriteSwapper m_GuildBanner;														// swaps the image for the guild class depending on the user settings
	[SerializeField] private SpriteSwapper m_UserGuildBanner;													// swaps the image of the userguild banner depending on what they have selected
	[SerializeField] private Text m_GuildName;																	// text that holds the guild name if its a guindd row.
	[SerializeField] private Text m_UserGuildName;																// text that holds the guild name for the user
	[SerializeField] private Text m_GuildLevel;																	// text at holds the guild level
	[SerializeField] private RectTransform m_PlayerAvatarParent;												// area where the player avatar gets populated into
	[FormerlySerializedAs("userIcon")] [SerializeField] private GameObject m_UserIcon;							// image that shows that it is a user
	[FormerlySerializedAs("userInfo")] [SerializeField] private GameObject m_UserInfo;							// information parent about this user
	[FormerlySerializedAs("guildIcon")] [SerializeField] private GameObject m_GuildIcon;						// image of the guild flag that was set by the user
	[FormerlySerializedAs("guildInfo")] [SerializeField] private GameObject m_GuildInfo;

	// Data and State
	private EventRankedItemData m_EventRankedData;
	/// <summary>
	/// Set only by player rows; ButtonShowPlayerProfile reads it.
	/// </summary>
	private ServerObjects.LeaderboardUser m_User;
	/// <summary>
	/// Set only by guild rows; ButtonShowGuildPopup requests this guild from the server.
	/// </summary>
	private int m_GuildID;
	/// <summary>
	/// Created on the first player row and reused on later Setup calls.
	/// </summary>
	private PlayerAvatar m_PlayerAvatar;

	public void Setup(EventRankedItemData data)
	{
		// Rows with neither entry are skipped and keep whatever they displayed before.
		if((data.user == null) && (data.guild == null))
		{
			Debug.LogWarning("No user or guild found when setting up Event Leaderboard item.");
			return;
		}

		m_EventRankedData = data;

		// When both entries are set, the row is treated as a player row.
		var isUser = (data.user != null);
		var user = data.user;

		if(user != null)
		{
			m_User = data.user;
		}

		if(data.guild != null)
		{
			m_GuildID = data.guild.guildID;
		}

		var guild = data.guild;
		var username = isUser ? user.username : guild.name;

		if(string.IsNullOrEmpty(username))
		{
			username = I2.Loc.ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser;
		}

		// Guild rows never create an avatar, so the avatar calls below run only for player rows.
		if(m_PlayerAvatar == null)
		{
			if(isUser)
			{
				m_PlayerAvatar = PlayerAvatar.Instantiate(m_PlayerAvatarParent);
			}
		}

		m_UserIcon.SetActive(isUser);
		m_UserInfo.SetActive(isUser);
		m_GuildIcon.SetActive(!isUser);
		m_GuildInfo.SetActive(!isUser);
		// The flag comes from the player's guild or from the guild itself; negative values skip
		// the flag sprite lookup.
		var flag = isUser ? user.guildFlagID : guild.flag;
		if(isUser)
		{
			m_UsernameText.text = username.DecodeNonAsciiString();
			if(user.userID == BlitzHelper.currentUser.ID)
			{
				m_PlayerAvatar.SetupForLocalUser(true, ButtonShowPlayerProfile);
			}
			else
			{
				m_PlayerAvatar.SetupForRemoteUser(user.avatarID, user.level, (int)PlayerAvatar.AvatarSize.SmlRdd, ButtonShowPlayerProfile);
			}
			// Players without a guild name show the localized no-guild text.
			m_UserGuildName.text = !string.IsNullOrEmpty(user.guildName) ? user.guildName : LocUtil.Localize("TXT_SCRIPTS_Generic_NoGuild");
			// A player's banner needs both a guild name and a non-negative flag; otherwise the
			// no-guild sprite is shown.
			if((!string.IsNullOrEmpty(user.guildName) ) && (flag >= 0))
			{
				m_UserGuildBanner.SetSprite(VillageManager.Instance.GetGuildFlag(flag));
			}
			else
			{
				m_UserGuildBanner.SetSprite("No_Guild_Icon");
			}
		}
		else
		{
			m_GuildName.text = username;
			if(flag >= 0)
			{
				m_GuildBanner.SetSprite(VillageManager.Instance.GetGuildFlag(flag));
			}
		}
		// Player or guild points, by row kind, formatted through GameUtil.FormatNumber.
		m_TrophyCountText.text = GameUtil.FormatNumber(isUser ? user.points : guild.points);

		//### Setup the currency type for this leaderboard
		//-----------------
		var leaderboardEvent = GSStaticData<GSLeaderboardEvent>.ByID(data.eventID);

		// An event ID that finds no event leaves the trophy image and tooltip as they were.
		if(m_TrophyImage != null && leaderboardEvent != null)
		{
			//Update the trophy image
			m_TrophyImage.SetSprite(leaderboardEvent.pointsImage);
		}
		if(m_TrophyTooltip != null && leaderboardEvent != null)
		{
			//Update the trophy image tooltip text
			m_TrophyTooltip.SetTooltip(leaderboardEvent.pointsTooltip);
		}

		// The trophy change indicator is always hidden on these rows.
		m_TrophyDeltaImage.SetActive(false);

		var rank = isUser ? user.rank : guild.rank;
		var rankString = $"{rank}";
		m_RankingText.text = rankString;
		if(!isUser)
		{
			m_GuildLevel.LocalizeAndAssignText("TXT_SCRIPTS_Level_LevelAndNumber", guild.level.ToString());
		}

		m_RankChangeArrowUp.gameObject.SetActive(false);
		m_RankChangeArrowDown.gameObject.SetActive(false);
		m_RankNoChange.gameObject.SetActive(false);
		var rankDelta = isUser ? user.rankDelta : guild.rankDelta;
		// The delta is negated before display. A stored -3 becomes 3 and shows "3" in green with
		// the up arrow. A stored 2 shows "2" in red with the down arrow, and 0 shows only the
		// dash.
		rankDelta *= -1;
		if(rankDelta != 0)
		{
			// Only the size of the change is printed; the arrow carries the direction.
			m_RankingChangeText.text = Math.Abs(rankDelta).ToString();
			m_RankingChangeText.gameObject.SetActive(true);
		}
		else
		{
			m_RankingChangeText.gameObject.SetActive(false);
			m_RankNoChange.gameObject.SetActive(true);
		}

		if(rankDelta > 0)
		{
			m_RankingChangeText.color = Color.green;
			m_RankChangeArrowUp.gameObject.SetActive(true);
		}
		else if(rankDelta < 0)
		{
			m_RankingChangeText.color = Color.red;
			m_RankChangeArrowDown.gameObject.SetActive(true);
		}

		var rowRank = isUser ? user.rank : guild.rank;
		// Medals show for ranks 1 to 3 only; other ranks show none.
		m_RankIconGold.gameObject.SetActive(rowRank == 1);
		m_RankIconSilver.gameObject.SetActive(rowRank == 2);
		m_RankIconBronze.gameObject.SetActive(rowRank == 3);

		// Highlights the local player's row, or for guild rows the guild the local player belongs
		// to.
		var isUserRow = isUser ? (user.userID == BlitzHelper.currentUser.ID) : (guild.guildID == BlitzHelper.currentUser.guildId);
		m_PlayerBackground.gameObject.SetActive(isUserRow);

		var setupIndex = isUser ? user.index : guild.index;

		// Alternates row colour by index: index 0 or 2 gets the tinted colour, while odd indexes
		// and the local row get white.
		if((setupIndex % 2 == 0) && (!isUserRow))
		{
			m_RowBackground.color = new Color(255f, 255f, 255f, 0.65f);
		}
		else
		{
			m_RowBackground.color = Color.white;
		}

		if(data.showRewards)
		{
			// Tier is always 1 here; the reward lookup uses the row's rank.
			FillRewardList(rowRank, 1);
		}
	}

	/// <summary>
	/// Replaces the reward icons for one rank. Unity's Destroy is deferred to the end of the frame,
	/// so the children stay in place while the loop indexes them. The lookup keys are the event ID,
	/// "personal" or "guild" by row kind, and the rank; when no reward matches, the list stays
	/// empty.
	/// </summary>
	private void FillRewardList(int rank, int tier)
	{
		// Destroy any currently active rewards
		// ..............
		for(var i = 0; i < m_RewardList.childCount; i++)
		{
			Destroy(m_RewardList.GetChild(i).gameObject);
		}

		// Create new reward items
		// ...............
		var leaderboardType = (m_EventRankedData.user != null) ? "personal" : "guild";
		var reward = GSLeaderboardEventReward.ByEventIdTypeAndRank(m_EventRankedData.eventID, leaderboardType, rank);
		if(reward != null)
		{
			var itemDetail = DB.ItemDB.GetItem(reward.itemID);
			listItem_HorizontalReward.CreateRewardItems(itemDetail, 1, m_RewardList);
		}
	}

	public void ButtonShowPlayerProfile()
	{
		// Does nothing until a player row has been set up on this item.
		if(m_User != null)
		{
			VillageManager.Instance.OpenPlayerProfile(m_User.userID);
		}
	}

	/// <summary>
	/// Shows a short loading indicator, then asks the server for the cached guild. The members menu
	/// opens only when a response with guild info arrives, and it receives this row's event as its
	/// override event.
	/// </summary>
	public void ButtonShowGuildPopup()
	{
		LoadingManager.Instance.ShowSmallLoad(0.6f, () =>
		{
			//If we are clicking on someone elses guild, request their info from the server
			ServerManager.Instance.SendMSG_GuildGetOtherGuildInfo(m_GuildID, true, (resp) =>
			{
				// guard against clicking on someone elses guild that doesn't exist
				if(resp != null)
				{
					if(resp.guildInfo != null)
					{
						//Create a new guild paraeter to push to the llpopup guild menu
						var guild = new Guild();
						//Polulate the data
						guild.PopulateFromGuildInfo(resp.guildInfo);

						var overrideEvent = GSStaticData<GSLeaderboardEvent>.ByID(m_EventRankedData.eventID);
						VillageManager.Instance.OpenMenu<menu_GuildMembers>(VillageManager.MenuType.Menu_GuildMembers, (menu) =>
						{
							menu.Setup(guild, null, overrideEvent);
						});
					}
				}
			});
		});
	}
}
