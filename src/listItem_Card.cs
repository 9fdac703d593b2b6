using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One face-down card of a card-pick (tiered gacha) event. Tapping opens its buy panel; buying
/// costs item_required_quantity of the event resource. A card already taken shows as bought.
/// </summary>
public class listItem_Card : MonoBehaviour
{
    [SerializeField] private GameObject m_BoughtObject;
    [SerializeField] private GameObject m_BuyPanel;
    [SerializeField] private Text m_CostText;
    [SerializeField] private SpriteSwapper m_CostIcon;

    private GSTieredGachaItems m_Item;
    private Menu_TieredGacha m_Menu;
    private bool m_Bought;

    public void Init(GSTieredGachaItems item, Menu_TieredGacha menu)
    {
        m_Item = item;
        m_Menu = menu;
        m_CostIcon.SetSprite(item.GetIcon());
        SetBought(false);
        RefreshCost();
    }

    public void SetBought(bool bought)
    {
        m_Bought = bought;
        m_BoughtObject.SetActive(bought);
        if (bought)
        {
            CloseBuy();
        }
    }

    /// <summary>
    /// The cost shows red when the player holds too little of the resource.
    /// </summary>
    public void RefreshCost()
    {
        m_CostText.text = m_Item.item_required_quantity.ToString();
        m_CostText.color = m_Item.GetOwnedAmount() >= m_Item.item_required_quantity ? Color.white : Color.red;
    }

    public void CloseBuy()
    {
        m_BuyPanel.SetActive(false);
    }

    /// <summary>
    /// Tapping a card closes every other buy panel and opens this one, unless it is bought.
    /// </summary>
    public void Tapped()
    {
        m_Menu.CloseCards();
        m_BuyPanel.SetActive(!m_Bought);
    }

    /// <summary>
    /// Without enough of the resource, offers a resupply for the difference.
    /// </summary>
    public void Buy()
    {
        int owned = m_Item.GetOwnedAmount();
        if (owned < m_Item.item_required_quantity)
        {
            m_Menu.ShowRessuply(m_Item.item_required_quantity - owned, RefreshCost);
            return;
        }
        // The server message that picks a card is not known here.
        throw new System.NotImplementedException();
    }
}
