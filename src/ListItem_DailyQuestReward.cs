/*
 * Shows one reward entry, either from a fixed icon, text and tooltip, or from a flattened crafting
 * item. The item path first fills a generic icon, tooltip and quantity. A per-category step then
 * overrides parts of that, and a final step chooses between the plain icon and the hero token
 * frame. Unit rewards cache the character so that TooltipCallback can later open the hero info
 * menu. Every item Setup clears that state first, so a reused entry does not keep a previous hero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using I2.Loc;

public class listItem_DailyQuestReward : MonoBehaviour
{
	[SerializeField, FormerlySerializedAs("rewardIcon")] private SpriteSwapper m_RewardIcon;								// image of the item or currency we are adding
	[SerializeField, FormerlySerializedAs("rewardCountText")] private Text m_RewardCountText;								// text value of how much currency/how many items you are adding
	[SerializeField] private TooltipButton m_Tooltip;															    // Tooltip button to add tooltip data to the object

	[SerializeField, FormerlySerializedAs("heroTokenMask")] private Image m_HeroTokenMask;									// Hero Image mask (adds a frame around the hero images)
	[FormerlySerializedAs("heroTokenBG")][SerializeField] private Image m_HeroTokenBG;										// Hero Image background (a white image behind the hero tokens)
	[SerializeField] private SpriteSwapper m_HeroTokenImage;												        // Swaps the hero's image into the hero slot

	private DB.CraftingDB.QuantityChanceItem m_FlattenedItem;
	private Action<GSCharacter> m_OnTap;
	private bool m_OpenInfoMenu = false;
	private GSCharacter m_CachedCharacterReference;
    /// <summary>
    /// The tooltip comes from a tooltip ID, and the hero token parts are left exactly as they were.
    /// </summary>
    public void Setup( string rewardIcon, string rewardText, string tooltipID )
    {
		m_RewardIcon.SetSprite( rewardIcon );
		m_RewardCountText.text = rewardText;
		m_Tooltip.SetTooltip( tooltipID );
	}

	public void Setup( string rewardIcon, string rewardText, string tooltipHeaderText, string tooltipInfoText, string tooltipImage )
	{
		m_RewardIcon.SetSprite( rewardIcon );
		m_RewardCountText.text = rewardText;
		m_Tooltip.SetCustomTooltipWithImage( tooltipHeaderText, tooltipInfoText, tooltipImage, null );
	}

	/// <summary>
	/// Resets the hero-related state before anything else, because only SetupAsUnit sets it again
	/// and a reused entry would otherwise keep opening the last hero.
	/// </summary>
	public void Setup( DB.CraftingDB.QuantityChanceItem flattenedItem) {
		m_Tooltip.m_JustCallback = false;
		m_OpenInfoMenu = false;
		m_CachedCharacterReference = null;
		m_FlattenedItem = flattenedItem;

		SetupIconAndQuantity();

		// Category overrides run after the generic setup, so they replace its icon, tooltip or
		// count; categories not listed keep the generic values.
		switch ((ItemCategory)m_FlattenedItem.item.category) {
			case ItemCategory.GiveCurrency:
				SetupAsCurrency();
				break;
			case ItemCategory.UnitPiece:
				SetupAsUnit();
				break;
			case ItemCategory.staminaItem:
				SetupAsStamina();
				break;
			case ItemCategory.Xp:
				SetupAsXP();
				break;
			default:
				break;
		}

		// Unit rewards show the hero frame instead of the icon even when no character was found
		// for the token.
		if (m_FlattenedItem.item.category != (int)ItemCategory.UnitPiece) {
			m_RewardIcon.gameObject.SetActive(true);
			m_HeroTokenBG.gameObject.SetActive(false);
			m_HeroTokenMask.enabled = false;
			m_HeroTokenBG.enabled = false;
		} else {
			m_RewardIcon.gameObject.SetActive(false);
			m_HeroTokenBG.gameObject.SetActive(true);
		}
	}

	private void SetupIconAndQuantity() {
		if (!string.IsNullOrEmpty(m_FlattenedItem.item.img)) {
			m_RewardIcon.SetSprite(DB.ItemDB.LoadSpriteImageName(m_FlattenedItem.item.ID));
		}    
		m_Tooltip.SetCustomTooltipWithImage(m_FlattenedItem.item.localizedDisplayName, m_FlattenedItem.item.localizedDisplayDescription, m_FlattenedItem.item.img, null );

		// Equal bounds give a single count: min 3 and max 3 give "x3", while min 2 and max 5 give
		// "x2-5".
		if(m_FlattenedItem.minQuantity == m_FlattenedItem.maxQuantity) {
			m_RewardCountText.text = string.Format("x{0}", m_FlattenedItem.minQuantity);
		} else {
			m_RewardCountText.text = string.Format("x{0}-{1}", m_FlattenedItem.minQuantity, m_FlattenedItem.maxQuantity);
		}
	}

	private void SetupAsCurrency() {
		GSItem item = m_FlattenedItem.item;
		m_Tooltip.SetCustomTooltipWithImage(item.localizedDisplayName, item.localizedDisplayDescription, DB.ItemDB.CurrencySpritePath(item.ID),null );
		m_RewardIcon.SetSprite(DB.ItemDB.CurrencySpritePath(item.ID));
		// The displayed count comes from CurrencyAmount, not from the flattened min and max
		// quantity.
		m_RewardCountText.text = string.Format("x{0}", DB.ItemDB.CurrencyAmount(item.ID).ToString());
	}

	private void SetupAsUnit() {
		// A null result leaves m_OpenInfoMenu false and the hero image unset, so tapping the entry
		// then does nothing.
		m_CachedCharacterReference = GSCharacter.ByTokenID(m_FlattenedItem.item.ID);
		if(m_CachedCharacterReference != null) {
			string img = m_CachedCharacterReference.image;
			m_HeroTokenImage.SetSprite(img);
			m_HeroTokenMask.enabled = true;
			m_HeroTokenBG.enabled = true;
			m_HeroTokenBG.gameObject.SetActive(true);
			string header = m_CachedCharacterReference.localizedDisplayName + " " + m_CachedCharacterReference.localizedName;
			string story = m_CachedCharacterReference.localizedStory;
			m_OpenInfoMenu = true;
			m_Tooltip.m_JustCallback = true;
		}
	}

	private void SetupAsStamina() {
		List<GSItemAttributes> attributes = DB.ItemDB.GetItemAttributes(m_FlattenedItem.item.ID);
		int stamina = 0;
		// Sums val1 over all attributes: attributes of 10 and 20 give "x30", and an empty list
		// gives "x0".
		foreach (GSItemAttributes attribute in attributes) {
			stamina += attribute.val1;
		}
		m_RewardCountText.text = string.Format("x{0}", stamina);
	}

	private void SetupAsXP() {
		List<GSItemAttributes> attributes = DB.ItemDB.GetItemAttributes(m_FlattenedItem.item.ID);
		int xp = 0;
		foreach (GSItemAttributes attribute in attributes) {
			xp += attribute.val1;
		}
		m_RewardCountText.text = string.Format("x{0}", xp);
		// Same sum as the stamina case, but a fixed sprite replaces the item's own icon.
		m_RewardIcon.SetSprite("UI_Eco_KitsuneToken");
	}

	public void TooltipCallback() {
		// Acts only after a unit reward whose character was found; taps on every other reward are
		// ignored.
		if(m_OpenInfoMenu && m_CachedCharacterReference != null) {
			VillageManager.Instance.OpenMenu<Menu_HeroInfo>(VillageManager.MenuType.Menu_HeroInfo, (menu) =>
			{
				menu.SetupFromStatic(m_CachedCharacterReference, replaceMenu: true);
			});
		}
	}
}
