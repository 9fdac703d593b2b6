using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One hero row of DonationsPopup: portrait, and the tokens held against the next rank-up cost.
/// Tapping it selects the hero for donating.
/// </summary>
public class DonationListItem : MonoBehaviour, ScrollBox2ListItem<DonationItemData>
{
    [SerializeField]
    private SpriteSwapper m_HeroImage;

    [SerializeField]
    private Image m_TokenFill;

    [SerializeField]
    private Text m_TokenText;

    [SerializeField]
    private GameObject m_FavouriteIcon;

    private DonationItemData m_Data;

    private bool m_IsFavourite;

    private int m_Tokens;

    private int m_RankUpTokens;

    public GSCharacter Character { get; private set; }

    /// <summary>
    /// The token bar's fill, 0 to 1.
    /// </summary>
    public float Fill { get; private set; }

    /// <summary>
    /// The token count text.
    /// </summary>
    public string Readout { get; private set; }

    public void Setup(DonationItemData data)
    {
        m_Data = data;
        ReInit(data.StaticCharacter, data.IsFavourite);
    }

    /// <summary>
    /// Refills the row from the tokens the player holds now.
    /// </summary>
    public void ReInit(GSCharacter character, bool isFavourite)
    {
        Character = character;
        m_IsFavourite = isFavourite;

        if (m_HeroImage != null)
        {
            m_HeroImage.SetSprite(character.image, false);
        }
        if (m_FavouriteIcon != null)
        {
            m_FavouriteIcon.SetActive(isFavourite);
        }

        m_Tokens = 0;
        if (BlitzHelper.currentUser.items.ContainsKey(character.tokenItemID))
        {
            m_Tokens = Mathf.Max(0, BlitzHelper.currentUser.items[character.tokenItemID]);
        }

        int rank = m_Data != null && m_Data.CharacterInstance != null ? m_Data.CharacterInstance.rank : 1;
        GSCharacterRankUp rankCost = GSCharacterRankUp.GetRankUpCosts(character.id, character.rarity, Mathf.Min(rank, 5));
        m_RankUpTokens = rankCost != null ? rankCost.tokenQuantity : 0;

        ChangeFill(0);
    }

    /// <summary>
    /// Shows the tokens left once pendingDonations more are given.
    /// </summary>
    public void ChangeFill(int pendingDonations)
    {
        int tokens = Mathf.Max(0, m_Tokens - pendingDonations);
        if (Character.maxRank < 6 && m_RankUpTokens > 0)
        {
            Fill = Mathf.Clamp((float)tokens / m_RankUpTokens, 0f, 1f);
            Readout = string.Format("<color=#fff985>{0} </color><size=20>/ {1} </size>", tokens, m_RankUpTokens);
        }
        else
        {
            Fill = tokens > 0 ? 1f : 0f;
            Readout = string.Format("<color=#fff985>{0} </color>", tokens);
        }

        if (m_TokenFill != null)
        {
            m_TokenFill.fillAmount = Fill;
        }
        if (m_TokenText != null)
        {
            m_TokenText.text = Readout;
        }
    }

    /// <summary>
    /// The portrait, where donated coins fly from.
    /// </summary>
    public Transform ImageTrans()
    {
        return m_HeroImage != null ? m_HeroImage.transform : transform;
    }

    /// <summary>
    /// Tap on the row.
    /// </summary>
    public void OnClicked()
    {
        if (m_Data != null && m_Data.Popup != null)
        {
            m_Data.Popup.MoveDonator(Character.classID);
        }
    }
}
