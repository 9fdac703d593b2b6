using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A reward icon with its amount: an item, or a currency. Made from its prefab by the static
/// Instantiate methods, or set up in place.
/// </summary>
public class listItem_GenericItem : MonoBehaviour
{
    private const string PREFAB_PATH = "UI/listItem_GenericItem";
    private const string COIN_SPRITE = "UI_Eco_Coin";
    private const string CROWN_SPRITE = "UI_Eco_Crown";

    [SerializeField] private SpriteSwapper m_Icon;
    [SerializeField] private Text m_QuantityText;
    [SerializeField] private TooltipButton m_Tooltip;

    public static listItem_GenericItem InstantiateAsItem(int itemID, int quantity, bool showTooltip)
    {
        listItem_GenericItem item = InstantiateFromPrefab();
        item.Setup(DB.ItemDB.GetItem(itemID), quantity, quantity, showTooltip);
        return item;
    }

    /// <summary>
    /// With showQuantity false, only the currency icon shows.
    /// </summary>
    public static listItem_GenericItem InstantiateAsCurrency(int currencyType, int amount, bool showTooltip, bool showQuantity)
    {
        listItem_GenericItem item = InstantiateFromPrefab();
        item.SetupCurrency(currencyType, amount, amount, showTooltip);
        item.m_QuantityText.gameObject.SetActive(showQuantity);
        return item;
    }

    private static listItem_GenericItem InstantiateFromPrefab()
    {
        return Instantiate(Resources.Load<listItem_GenericItem>(PREFAB_PATH));
    }

    /// <summary>
    /// Equal bounds show one amount ("x3"), others a range ("x2-5").
    /// </summary>
    public void Setup(GSItem item, int minQuantity, int maxQuantity, bool showTooltip)
    {
        m_Icon.SetSprite(DB.ItemDB.LoadSpriteImageName(item.ID));
        SetQuantity(minQuantity, maxQuantity);
        m_Tooltip.enabled = showTooltip;
        if (showTooltip)
        {
            m_Tooltip.GenerateFromItem(item);
        }
    }

    /// <summary>
    /// currencyType is a Currency value.
    /// </summary>
    public void SetupCurrency(int currencyType, int minQuantity, int maxQuantity, bool showTooltip)
    {
        m_Icon.SetSprite((Currency)currencyType == Currency.Crown ? CROWN_SPRITE : COIN_SPRITE);
        SetQuantity(minQuantity, maxQuantity);
        m_Tooltip.enabled = showTooltip;
    }

    private void SetQuantity(int minQuantity, int maxQuantity)
    {
        m_QuantityText.gameObject.SetActive(true);
        m_QuantityText.text = minQuantity == maxQuantity
            ? string.Format("x{0}", GameUtil.FormatNumber(minQuantity))
            : string.Format("x{0}-{1}", GameUtil.FormatNumber(minQuantity), GameUtil.FormatNumber(maxQuantity));
    }
}
