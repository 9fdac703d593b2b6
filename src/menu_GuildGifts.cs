/*
 * Builds the guild gift list from the current user's gifts, reusing earlier list items before
 * instantiating new ones from the prefab. Gifts whose definition hides the giver are stacked into
 * one item with a counter. List items call GiftRedeemed to hide themselves and remove their gifts
 * from the user, and closing re-posts a notification if gifts remain.
 */
using System.Collections.Generic;
using ServerObjects;
using UnityEngine;

public class menu_GuildGifts : GameMenu, IGameMenu
{
	[SerializeField]
	private GameObject m_GiftPrefab;

	[SerializeField]
	private GameObject m_Container;

	[SerializeField]
	private GameObject m_NoGifts;

	private List<listItem_GuildGifts> m_Entries = new List<listItem_GuildGifts>();

	private int activeObjects;

	private Dictionary<string, int> stackedEntries = new Dictionary<string, int>();

	public void Init()
	{
		InGameNotificationManager.Unnotify(19, InGameNotificationManager.NotificationType.ActionAvailable, InGameNotificationManager.NotificationCategory.GuildGifts);
		// reuseIndex is the index of the next earlier item to reuse; -1 means there is none, so every
		// gift takes the instantiate path.
		int reuseIndex = -1;
		stackedEntries.Clear();
		activeObjects = 0;
		if (m_Entries.Count > 0)
		{
			reuseIndex = 0;
		}
		for (int i = 0; i < BlitzHelper.currentUser.GuildGifts.Count; i++)
		{
			GuildGift guildGift = BlitzHelper.currentUser.GuildGifts[i];
			GSGuildGifts giftData = GSGuildGifts.ByNameId(guildGift.giftId);
			if (giftData == null)
			{
				continue;
			}
			// Giver-hidden gifts are keyed by giftId: the first gets a list item, and later ones
			// with that id only increment its counter, so three such gifts give one item and two
			// increments.
			if (!giftData.show_giver)
			{
				if (stackedEntries.ContainsKey(guildGift.giftId))
				{
					m_Entries[stackedEntries[guildGift.giftId]].IncrementCounter();
					continue;
				}
				stackedEntries.Add(guildGift.giftId, (m_Entries.Count > reuseIndex && reuseIndex >= 0) ? reuseIndex : m_Entries.Count);
			}
			if (m_Entries.Count > reuseIndex && reuseIndex >= 0)
			{
				m_Entries[reuseIndex].Init(guildGift, this, giftData);
				m_Entries[reuseIndex].gameObject.SetActive(true);
				reuseIndex++;
				activeObjects++;
				continue;
			}
			// No earlier item is left to reuse, so a new one is created under the container, with
			// position and scale reset after SetParent.
			GameObject entryObject = Object.Instantiate(m_GiftPrefab);
			entryObject.transform.SetParent(m_Container.transform);
			entryObject.transform.localPosition = Vector3.zero;
			entryObject.transform.localScale = Vector3.one;
			listItem_GuildGifts entry = entryObject.GetComponent<listItem_GuildGifts>();
			entry.Init(guildGift, this, giftData);
			m_Entries.Add(entry);
			activeObjects++;
		}
		m_NoGifts.SetActive(activeObjects <= 0);
	}

	public override void CloseMenu()
	{
		int giftCount = BlitzHelper.currentUser.GuildGiftsCount();
		if (giftCount > 0)
		{
			InGameNotificationManager.Notify(19, giftCount, InGameNotificationManager.NotificationType.ActionAvailable, InGameNotificationManager.NotificationCategory.GuildGifts);
		}
		base.CloseMenu();
	}

	public void GiftRedeemed(listItem_GuildGifts redeemer, bool all)
	{
		redeemer.gameObject.SetActive(false);
		activeObjects--;
		m_NoGifts.SetActive(activeObjects <= 0);
		// The redeemed gift is always removed; with all set, every gift with the same GiftID is
		// removed too.
		BlitzHelper.currentUser.RemoveGift(redeemer.Gift);
		if (all)
		{
			BlitzHelper.currentUser.RemoveGifts(redeemer.GiftID);
		}
	}

	public void ChangeTopConfig()
	{
		if (VillageManager.Instance != null)
		{
			VillageManager.Instance.SetTopVisible(true, false, true, false, false, false, false, false, false, false, ReadoutEvent.ReadoutCategory.defaulted);
		}
	}
}
