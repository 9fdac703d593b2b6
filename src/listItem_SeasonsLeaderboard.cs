/*
 * Draws one row of a season leaderboard from a BrawlUser: the rank, a gold, silver or bronze icon
 * for the top three, the name, avatar, guild banner and trophy count. SeasonRankedItemData is the
 * scroll-box data item; it names this row type as its list item and uses the user's rank as its
 * index. Setup overwrites every shown field on each call, so a recycled row shows only the new
 * user, and it creates the avatar once and reuses it. Tapping the avatar opens that player's
 * profile through ButtonShowPlayerProfile.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

[System.Serializable]
public class SeasonRankedItemData : ScrollBox2DataSource
{
	public BrawlUser user;

	public bool showRewards = true;

	/// <summary>
	/// The index reads user.rank, so user must be set before the scroll box asks for it.
	/// </summary>
	public int index { get { return user.rank; } }

	public System.Type ListItemType()
	{
		return typeof(listItem_SeasonsLeaderboard);
	}
}

public class listItem_SeasonsLeaderboard : MonoBehaviour, ScrollBox2ListItem<SeasonRankedItemData>
{
	/// <summary>
	/// FormerlySerializedAs lets saved prefab values stored under the older field names load into
	/// these fields.
	/// </summary>
	[SerializeField] [FormerlySerializedAs("rankingText")] Text m_RankingText;
	[SerializeField] [FormerlySerializedAs("txtRankingChange")] Text m_RankingChangeText;
	[SerializeField] [FormerlySerializedAs("username")] Text m_UsernameText;
	[SerializeField] SpriteSwapper m_TrophyImage;
	[SerializeField] [FormerlySerializedAs("trophyCount")] Text m_TrophyCountText;
	[SerializeField] TooltipButton m_TrophyTooltip;
	[SerializeField] [FormerlySerializedAs("rowBackground")] Image m_RowBackground;
	[SerializeField] [FormerlySerializedAs("rankIconGold")] Image m_RankIconGold;
	[SerializeField] [FormerlySerializedAs("rankIconSilver")] Image m_RankIconSilver;
	[SerializeField] [FormerlySerializedAs("rankIconBronze")] Image m_RankIconBronze;
	[SerializeField] [FormerlySerializedAs("playerBackground")] Image m_PlayerBackground;
	[SerializeField] [FormerlySerializedAs("rankChangeArrowUp")] Image m_RankChangeArrowUp;
	[SerializeField] [FormerlySerializedAs("rankChangeArrowDown")] Image m_RankChangeArrowDown;
	[SerializeField] [FormerlySerializedAs("rankNoChange")] Image m_RankNoChange;
	[SerializeField] [FormerlySerializedAs("userPvpTierIcon")] SpriteSwapper m_UserPvpTierIcon;
	[SerializeField] [FormerlySerializedAs("trophyDeltaImage")] GameObject m_TrophyDeltaImage;
	[SerializeField] [FormerlySerializedAs("rewardList")] Transform m_RewardList;
	[SerializeField] SpriteSwapper m_GuildBanner;
	[SerializeField] SpriteSwapper m_UserGuildBanner;
	[SerializeField] Text m_GuildName;
	[SerializeField] Text m_UserGuildName;
	[SerializeField] Text m_GuildLevel;
	[SerializeField] RectTransform m_PlayerAvatarParent;
	[SerializeField] [FormerlySerializedAs("userIcon")] GameObject m_UserIcon;
	[SerializeField] [FormerlySerializedAs("userInfo")] GameObject m_UserInfo;
	[SerializeField] [FormerlySerializedAs("guildIcon")] GameObject m_GuildIcon;
	[SerializeField] [FormerlySerializedAs("guildInfo")] GameObject m_GuildInfo;


	SeasonRankedItemData m_SeasonRankedData;
	BrawlUser m_User;

	PlayerAvatar m_PlayerAvatar;

	public void Setup(SeasonRankedItemData data)
	{
		// When the entry has no user, the row keeps its previous contents and stored data
		// unchanged.
		if (data.user == null)
		{
			Debug.LogWarning("No user found when setting up Season Leaderboard item.");
			return;
		}

		m_SeasonRankedData = data;
		m_User = data.user;

		string username = m_User.username;

		if (string.IsNullOrEmpty(username))
		{
			username = I2.Loc.ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser;
		}

		// The avatar is created only on the first Setup and reused by every later call.
		if (m_PlayerAvatar == null)
		{
			m_PlayerAvatar = PlayerAvatar.Instantiate(m_PlayerAvatarParent);
		}

		m_UserIcon.SetActive(true);
		m_UserInfo.SetActive(true);
		
		// Set up user icon and username
		m_UsernameText.text = GameUtil.DecodeNonAsciiString(username);

		// The local player's avatar comes from local data; other players use the avatarId and
		// level from the leaderboard entry at the small rounded size.
		if (m_User.userID == BlitzHelper.currentUser.ID)
		{
			m_PlayerAvatar.SetupForLocalUser(true, ButtonShowPlayerProfile);
		}
		else
		{
			m_PlayerAvatar.SetupForRemoteUser(m_User.avatarId, m_User.level, (int)PlayerAvatar.AvatarSize.SmlRdd, ButtonShowPlayerProfile);
		}

		// Set up guild name and banner
		m_UserGuildName.text = !string.IsNullOrEmpty(m_User.guildname) ? m_User.guildname : LocUtil.Localize("TXT_SCRIPTS_Generic_NoGuild");
		// A user without a guild name gets the no-guild text and the "No_Guild_Icon" sprite;
		// otherwise the flag sprite is looked up from guildFlag through VillageManager.
		if (!string.IsNullOrEmpty(m_User.guildname))
		{
			m_UserGuildBanner.SetSprite(VillageManager.Instance.GetGuildFlag(m_User.guildFlag), false);
		}
		else
		{
			m_UserGuildBanner.SetSprite("No_Guild_Icon", false);
		}

		m_TrophyCountText.text = GameUtil.FormatNumber(m_User.trophies);
		// The trophy-change marker is hidden on every row.
		m_TrophyDeltaImage.SetActive(false);

		// Set up ranking info.
		m_RankingText.text = string.Format("{0}", m_User.rank);

		// Reset rank icons
		int rank = m_User.rank;
		// At most one medal is on: ranks 1 to 3 get gold, silver or bronze, and any other rank
		// turns all three off, which clears icons left by a previous user.
		m_RankIconGold.gameObject.SetActive(rank == 1);
		m_RankIconSilver.gameObject.SetActive(rank == 2);
		m_RankIconBronze.gameObject.SetActive(rank == 3);

		// Is this the local user?
		bool isSelf = m_User.userID == BlitzHelper.currentUser.ID;
		m_PlayerBackground.gameObject.SetActive(isSelf);

		// Alternate backgrounds.
		int index = m_User.rank;
		// Rows for other users with an even rank get the alternate color; for example, rank 4 is
		// tinted, while rank 5 and the local user's row stay white.
		if (index % 2 == 0 && !isSelf)
		{
			m_RowBackground.color = new Color(255.0f, 255.0f, 255.0f, 0.65f);
		}
		else
		{
			m_RowBackground.color = Color.white;
		}

		// GetComponent finds the LayoutElement on this same object, so this makes the row itself
		// active.
		gameObject.GetComponent<LayoutElement>().gameObject.SetActive(true);
	}

	/// <summary>
	/// Clears the reward list, then adds one reward item when the season's table gives a positive
	/// reward ID for the rank. With no table, or an ID of zero or below, the list stays empty.
	/// </summary>
	void FillRewardList(int rank, int seasonID)
	{
		for (int i = 0; i < m_RewardList.childCount; i++)
		{
			// Unity's Destroy takes effect at the end of the frame, so childCount stays the same
			// while this loop runs.
			Destroy(m_RewardList.GetChild(i).gameObject);
		}

		GSBigTournamentWeekReward.SeasonRewards rewardData = GSBigTournamentWeekReward.GetRewardsForSeason(seasonID);

		if (rewardData != null)
		{
			int rewardID = rewardData.GetRewardIDForRank(rank);

			if (rewardID > 0)
			{
				GSItem item = DB.ItemDB.GetItem(rewardID);
				listItem_HorizontalReward.CreateRewardItems(item, 1, m_RewardList);
			}
		}
	}

	public void ButtonShowPlayerProfile()
	{
		// Does nothing until a Setup call has accepted a user.
		if (m_User != null)
		{
			VillageManager.Instance.OpenPlayerProfile(m_User.userID);
		}
	}
}
