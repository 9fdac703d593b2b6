using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prize list of a card-pick (tiered gacha) event, shown in place of the cards.
/// </summary>
public class subMenu_TieredGachaReward : SubMenu
{
    [SerializeField] private Transform m_RewardList;

    public void Init(string eventID)
    {
        foreach (Transform child in m_RewardList)
        {
            Destroy(child.gameObject);
        }

        List<GSTieredGachaItems> items = GSTieredGachaItems.ByEventId(eventID);
        if (items != null)
        {
            foreach (GSTieredGachaItems prize in items)
            {
                listItem_GenericItem entry = listItem_GenericItem.InstantiateAsItem(prize.item_id, prize.quantity, true);
                entry.transform.SetParent(m_RewardList, false);
            }
        }

        gameObject.SetActive(true);
    }
}
