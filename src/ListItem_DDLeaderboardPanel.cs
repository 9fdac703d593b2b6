using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Serialization;

[Serializable]
public class DraftDungeonPlayerRanking : ScrollBox2DataSource {
	public ServerObjects.DungeonPlayer user;

	public DraftDungeonManager.RankList rank;

	public Action<Vector3, bool> clickCallback; // this is in for the scrollbox2 compatability
	public subMenu_DraftDungeonLeaderBoard DDBRef;

	public Type ListItemType() {
		return typeof(ListItem_DDLeaderboardPanel);
	}
}

public class ListItem_DDLeaderboardPanel : MonoBehaviour, ScrollBox2ListItem<DraftDungeonPlayerRanking> {

	public Action<Vector3, bool> clickCallback;

	// This class holds player information (name/level) along with their stats (guild/battles won) for the draft dungeon leaderboards

	public Text m_RankText;							// text that holds what rank the user is on the current leaderboard
	public Text m_PlayerLevelText;			// text that holds what the player level is for the current dungeon player
	public Text m_PlayerNameText;				// text that holds the player name
	public Text m_GuildNameText;				// text that holds the guild name
	public Text m_BattlesWonText;				// text that holds the battles that the user has won

	public RectTransform m_PlayerAvatarContainer;										// parent container for the player avatar display

	public List<listItem_GenericItem> m_ItemRewards;									// list of items that we will receive based on our ranking

	public Image m_RankBanner;															// banner that displays what position we are in
	public List<Sprite> m_RankIcons;													// Icons that correspond to what our rank is

	public SpriteSwapper m_GuildBanner;			// swaps the sprite for the flag that the suer sets for the guild
	public GameObject m_NoGuildImage;			// guild image that ushows when you don't have a guild
	public subMenu_DraftDungeonLeaderBoard m_Leaderboard;
	public Transform modifyAnchor;
	public ServerObjects.DungeonPlayer m_Player;
	public DraftDungeonManager.RankList m_Rank;
	public Image m_SelectedBackground;
	public void Setup(DraftDungeonPlayerRanking playerranking)
	{
		m_Leaderboard = playerranking.DDBRef;
		m_Player = playerranking.user;
		m_Rank = playerranking.rank;
		clickCallback = playerranking.clickCallback;

		// setup the rank
		m_RankText.text = m_Rank.m_Score == 0 ? "-" : m_Rank.m_Rank.ToString();
		setRankBanner();

		// setup player level
		m_PlayerLevelText.text = m_Player.level.ToString();
		if (m_Player.username != string.Empty) 
		{
			m_PlayerNameText.text = m_Player.username.DecodeNonAsciiString();
		} 
		else 
		{
			m_PlayerNameText.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser;
		}

		// setup guild
		m_GuildNameText.text = m_Player.guildname;

		// setup battles won
		m_BattlesWonText.text = m_Rank.m_Score.ToString();

		// Setup Player Avatar
		PlayerAvatar avatarObject = PlayerAvatar.Instantiate(m_PlayerAvatarContainer);
		if(m_Player.userID == BlitzHelper.currentUser.ID) {
			avatarObject.SetupForLocalUser();
		} else {
			avatarObject.SetupForRemoteUser(m_Player.avatarClassID);
		}
		avatarObject.SetOutlineActive(false);

		// setup guild display
		if(m_Player.guildFlag >= 0)
		{
			m_GuildBanner.gameObject.SetActive(true);
			m_GuildBanner.SetSprite(VillageManager.Instance.GetGuildFlag(m_Player.guildFlag));
			m_NoGuildImage.SetActive(false);
		}
		else
		{
			m_GuildBanner.gameObject.SetActive(false);
			m_NoGuildImage.SetActive(true);
		}

		// setup the style of the panel if its the current player
		m_SelectedBackground.gameObject.SetActive(m_Player.userID == BlitzHelper.currentUser.ID);

		// setup the rewards
		setUpItems();

	}

	// Set the rank banner depending where we are on the leaderboard
	private void setRankBanner()
	{
		if (m_Rank.m_Score == 0) 
		{
			m_RankBanner.gameObject.SetActive(false);
			return;
		} 
		else 
		{
			m_RankBanner.gameObject.SetActive(true);
		}
		if(m_Rank.m_Rank == 1)
		{
			m_RankBanner.sprite = m_RankIcons[0];
		}
		else if(m_Rank.m_Rank == 2)
		{
			m_RankBanner.sprite = m_RankIcons [1];
		}
		else if(m_Rank.m_Rank == 3)
		{
			m_RankBanner.sprite = m_RankIcons [2];
		}
		else
		{
			m_RankBanner.gameObject.SetActive (false);
		}
	}

	private void setUpItems()
	{
		// if rank = 0 its not in leaderboards
		if(m_Rank.m_Score == 0)
		{
			for(int i = 0; i < m_ItemRewards.Count; i++)
			{
				m_ItemRewards[i].gameObject.SetActive(false);
			}
		}
		else
		{
			if(m_Rank.m_Reward == null)
			{
				return;
			}
			GSDraftDungeonWeeklyReward reward = m_Rank.m_Reward;

			// set first item to be a coin
			int rewardIndex = 0;
			if(m_ItemRewards[rewardIndex] != null && reward.coins > 0)
			{
				m_ItemRewards[rewardIndex].SetupCurrency((int)Currency.Gold, reward.coins, reward.coins, true);
				rewardIndex++;
			}
			if (m_ItemRewards[rewardIndex] != null && reward.crowns > 0)
			{
				m_ItemRewards[rewardIndex].SetupCurrency((int)Currency.Crown, reward.crowns, reward.crowns, true);
				rewardIndex++;
			}
			List<DB.CraftingDB.QuantityChanceItem> rewardItems = DB.CraftingDB.FlattenItemQC(reward.itemID);

			int rewardItemIndex = 0;
			for(int i = rewardIndex; i < m_ItemRewards.Count; i++)
			{
				rewardItemIndex = i - rewardIndex;
				if(rewardItemIndex >= rewardItems.Count)
				{
					m_ItemRewards[i].gameObject.SetActive(false);
				}
				else
				{
					DB.CraftingDB.QuantityChanceItem rewardItem = rewardItems[rewardItemIndex];
					m_ItemRewards[i].gameObject.SetActive(true);
					m_ItemRewards[i].Setup(rewardItem.item, rewardItem.minQuantity, rewardItem.maxQuantity, true);
				}
			}
		}
	}

	public void OnPointerClick()
	{
		if(m_Leaderboard != null)
		{
			m_Leaderboard.currentSelected = this;
		}
		if(clickCallback != null)
		{
			clickCallback (modifyAnchor.position, true);
		}
	}
}
