using UnityEngine;
using UnityEngine.UI;
using ServerObjects;

/// <summary>
/// One face-down card of a card-pick (tiered gacha) event. Tapping opens its buy panel; buying
/// costs item_required_quantity of the event resource and takes the prize the server deals at the
/// card's place. A card already taken shows as bought.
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
        // The server deals the same seeded order, so the card's place names the prize it takes.
        ServerManager.Instance.SendMSG_tieredGachaPick(m_Item.event_id, transform.GetSiblingIndex(), OnPicked);
    }

    /// <summary>
    /// Pays the card (the reply handling added the prize) and stores the new progress; a finished round deals again.
    /// </summary>
    private void OnPicked(ServerObj_Response response)
    {
        if (response == null || !response.success || response.tieredGacha == null)
        {
            return;
        }
        LocalUser user = BlitzHelper.currentUser;
        user.items[m_Item.item_required_id] = m_Item.GetOwnedAmount() - m_Item.item_required_quantity;
        int completedBefore = user.m_TieredGachaProgress.ContainsKey(m_Item.event_id) ? user.m_TieredGachaProgress[m_Item.event_id].num_completed : 0;
        user.m_TieredGachaProgress[m_Item.event_id] = response.tieredGacha;
        m_Menu.ReInit(m_Item.event_id, response.tieredGacha.num_completed != completedBefore);
    }
}
