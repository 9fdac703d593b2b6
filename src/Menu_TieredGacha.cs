/*
 * Builds the card-pick event screen with one card per unit of each prize's quantity, laid out in a
 * shuffle seeded per user, with cards already taken marked by their position. Init creates the
 * cards. ReInit reuses them, optionally rebuilding and reshuffling, then refreshes the resource
 * count, bought flags and costs. Cards call back into this menu for top-ups through ShowRessuply,
 * and UpdateAfterRessuply then refreshes counts and costs. A rewards submenu can replace the main
 * view, and Close backs out of it before closing the menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Menu_TieredGacha : GameMenu, IGameMenu
{
    [SerializeField] private SpriteSwapper m_ResourceSprite;
    [SerializeField] private GameObject m_Container;
    [SerializeField] private GameObject m_CardObject;
    [SerializeField] private Text m_ResourceCount;
    [SerializeField] private subMenu_TieredGachaReward m_Rewards;
    [SerializeField] private ScrollRect m_Rect;
    [SerializeField] private GameObject m_TopGradient;
    [SerializeField] private GameObject m_BottomGradient;
    [SerializeField] private GameObject m_MainObject;
    [SerializeField] private TooltipButton m_TT;
    [SerializeField] private Text m_Title;
    [SerializeField] private Text m_Desc;
    [SerializeField] private TooltipButton m_InfoButton;
    
    /// <summary>
    /// Item ID of the resource every card costs, taken from the first prize row; the resupply shop
    /// opens for this item.
    /// </summary>
    private int m_ResourceID;
    private GSTieredGacha m_Event;

    /// <summary>
    /// Cards in creation order; their on-screen order lives in the transforms' sibling indices, not
    /// in this list.
    /// </summary>
    private List<listItem_Card> m_Entries = new List<listItem_Card>();

    public void Init(string eventID)
    {
        m_Event = GSTieredGacha.ByEventId(eventID);
        var items = GSTieredGachaItems.ByEventId(eventID);
        
        // With no prize rows the menu is left untouched and is not activated.
        if (items == null)
        {
            return;
        }

        m_Title.text = LocUtil.Localize(m_Event.title);
        m_Desc.text = LocUtil.Localize(m_Event.desc);
        m_InfoButton.SetTooltip(m_Event.infoTooltipID);

        for (int i = 0; i < items.Count; i++)
        {
            // A prize with quantity 3 yields three identical cards; quantity 0 yields none.
            for (int j = 0; j < items[i].quantity; j++)
            {
                GameObject cardObject = Instantiate(m_CardObject);
                cardObject.transform.SetParent(m_Container.transform);
                cardObject.transform.localScale = Vector3.one;
                cardObject.transform.localPosition = Vector3.zero;
                listItem_Card card = cardObject.GetComponent<listItem_Card>();
                card.Init(items[i], this);
                
                m_Entries.Add(card);
            }
        }

        //Randomize the outputs
        int completedRounds = BlitzHelper.currentUser.m_TieredGachaProgress.ContainsKey(eventID) ? BlitzHelper.currentUser.m_TieredGachaProgress[eventID].num_completed : 0;
        // The seed is the user ID plus the number of completed rounds, so the layout stays the
        // same until a round completes. For example, user 1000 with 2 rounds done always seeds
        // 1002, which keeps stored positions pointing at the same cards each time the menu opens.
        System.Random rng = new System.Random(BlitzHelper.currentUser.ID+completedRounds);
        for (int i = 0; i < m_Entries.Count; i++)
        {
            // Next() is never negative, so r falls in 0..Count-1, and an empty list skips the loop
            // so the modulo never runs on zero. Each move shifts other siblings, so the final
            // order depends on moving cards in list order.
            var r = rng.Next() % m_Entries.Count;
            m_Entries[i].transform.SetSiblingIndex(r);
        }

        //Mark all that are bought
        for (int i = 0; i < m_Entries.Count; i++)
        {
            
            // A card counts as bought when its current sibling index is among the progress
            // positions; with no progress entry or a null positions list every card is unbought.
            m_Entries[i].SetBought(BlitzHelper.currentUser.m_TieredGachaProgress.ContainsKey(eventID) && BlitzHelper.currentUser.m_TieredGachaProgress[eventID].positions != null && BlitzHelper.currentUser.m_TieredGachaProgress[eventID].positions.Contains(m_Entries[i].transform.GetSiblingIndex()));
        }

        //Set the top resource
        if (items.Count > 0)
        {
            string icon = items[0].GetIcon();
            m_ResourceSprite.SetSprite(icon);
            // Only the first prize row decides the cost resource, icon, tooltip and owned count
            // shown in the header.
            m_ResourceID = items[0].item_required_id;

            if (m_TT != null)
            {
                items[0].SetTooltip(m_TT);
            }
            
            m_ResourceCount.text = items[0].GetOwnedAmount().ToString();
        }

        // Scrolling and the bottom fade are turned on only above 14 cards; at 14 or fewer the
        // scroll rect stays disabled.
        m_Rect.enabled = m_Entries.Count > 14;
        
        m_TopGradient.SetActive(false);
        m_BottomGradient.SetActive(m_Entries.Count > 14);
        m_Rewards.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void ReInit(string eventID, bool reset)
    {
        var items = GSTieredGachaItems.ByEventId(eventID);

        // Reset reuses existing cards in order and creates new ones only when the prize total
        // exceeds them. It then applies the same seeded shuffle as Init, so a raised completion
        // count gives a new layout.
        if (reset)
        {
            int entryIndex = 0;
            for (int i = 0; i < items.Count; i++)
            {
                for (int j = 0; j < items[i].quantity; j++)
                {
                    if (entryIndex >= m_Entries.Count)
                    {
                        GameObject cardObject = Instantiate(m_CardObject);
                        cardObject.transform.SetParent(m_Container.transform);
                        cardObject.transform.localScale = Vector3.one;
                        cardObject.transform.localPosition = Vector3.zero;
                        listItem_Card card = cardObject.GetComponent<listItem_Card>();
                        m_Entries.Add(card);
                    }
                    m_Entries[entryIndex].Init(items[i], this);
                    entryIndex++;
                }
            }

            //Randomize the outputs
            int completedRounds = BlitzHelper.currentUser.m_TieredGachaProgress.ContainsKey(eventID) ? BlitzHelper.currentUser.m_TieredGachaProgress[eventID].num_completed : 0;
            System.Random rng = new System.Random(BlitzHelper.currentUser.ID + completedRounds);
            for (int i = 0; i < m_Entries.Count; i++)
            {
                var r = rng.Next() % m_Entries.Count;
                m_Entries[i].transform.SetSiblingIndex(r);
            }
        }
        
        //Update the resource count
        m_ResourceCount.text = items[0].GetOwnedAmount().ToString();
        
        //Mark all that are bought
        for (int i = 0; i < m_Entries.Count; i++)
        {
            m_Entries[i].SetBought(BlitzHelper.currentUser.m_TieredGachaProgress.ContainsKey(eventID) && BlitzHelper.currentUser.m_TieredGachaProgress[eventID].positions != null && BlitzHelper.currentUser.m_TieredGachaProgress[eventID].positions.Contains(m_Entries[i].transform.GetSiblingIndex()));
            // Costs are refreshed on every card, so a changed owned amount shows even without a
            // reset.
            m_Entries[i].RefreshCost();
        }
    }

    public void CloseCards()
    {
        for (int i = 0; i < m_Entries.Count; i++)
        {
            m_Entries[i].CloseBuy();
        }
    }

    /// <summary>
    /// Currency 0 opens the resupply shop for the event resource with the shortfall dif and the
    /// callback. Currency 1 opens the out-of-crowns screen, and any other value opens the
    /// out-of-coins screen; both get only dif.
    /// </summary>
    public void ShowRessuply(int dif, Action callback, int currency = 0)
    {
        if (currency == 0)
        {
            VillageManager.Instance.OpenMenu<Menu_Resupply>(VillageManager.MenuType.Menu_Resupply, (menu) =>
            {
                menu.Setup(DB.ItemDB.GetItem(m_ResourceID), menu_Shop.StoreCategory.currencies, dif, true, this, true, callback);
            });
        }
        else if (currency == 1)
        {
            VillageManager.Instance.OpenMenu<menu_OutOfCrowns>(VillageManager.MenuType.Menu_OutOfCrowns, (menu_OutOfCrowns menu) =>
            {
                menu.Setup(dif);
            });

        }
        else
        {
            VillageManager.Instance.OpenMenu<menu_OutOfCoins>(VillageManager.MenuType.Menu_OutOfCoins, (menu_OutOfCoins menu) =>
            {
                menu.Setup(dif);
            });
        }
    }

    public void OpenRewardsMenu()
    {
        m_Rewards.Init(m_Event.event_id);
        m_MainObject.SetActive(false);
    }
    
    public void Scrolled()
    {
        // normalizedPosition.y is 1 at the top and 0 at the bottom. The top fade shows once the
        // view leaves the top, and the bottom fade hides when it reaches the bottom.
        m_TopGradient.SetActive(m_Rect.normalizedPosition.y <= 0.99f);
        m_BottomGradient.SetActive(m_Rect.normalizedPosition.y >= 0.01f);
    }

    public void Close()
    {
        // While the rewards submenu is open, closing returns to the card view instead of closing
        // the menu.
        if (m_Rewards.gameObject.activeSelf)
        {
            m_Rewards.CloseMenu();
            m_MainObject.SetActive(true);
        }
        else
        {
            //Close it here and call the end of this
            CloseMenu();
        }
    }

    /// <summary>
    /// Runs after a top-up: refreshes the owned count and every card's cost without touching the
    /// layout or bought flags.
    /// </summary>
    public override void UpdateAfterRessuply()
    {
        var items = GSTieredGachaItems.ByEventId(m_Event.event_id);
        //Update the resource count
        m_ResourceCount.text = items[0].GetOwnedAmount().ToString();
        
        for (int i = 0; i < m_Entries.Count; i++)
        {
            m_Entries[i].RefreshCost();
        }
    }

    public void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
            VillageManager.Instance.SetTopVisible(false, true, true, true, true, true,
                true, false, false, false, ReadoutEvent.ReadoutCategory.defaulted);
        }
    }
}
