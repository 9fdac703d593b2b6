using System.Collections.Generic;
using DB;
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop menu: the visible store items of the open tab, one line each with its cost, a button
/// that buys the item through ShopPurchaseManager (for currency by crafting, or by in-app
/// purchase). A bought item opens the reward sequence; a refusal for want of currency opens that
/// currency's out-of menu.
/// </summary>
public class menu_Shop : GameMenu
{
    /// <summary>
    /// The shop's tabs; each value is the tabID of the store items it lists.
    /// </summary>
    public enum StoreCategory
    {
        deals = 1,
        currencies = 2
    }

    [SerializeField] private Transform m_ItemList;

    private StoreCategory m_CurrentMenuState;
    private bool m_ShowBackButton;
    private bool m_IsGsStore;
    private LocalUser.UserResoureType m_HighlightedResource;

    public StoreCategory CurrentMenuState
    {
        get { return m_CurrentMenuState; }
    }

    /// <summary>
    /// Opens the tab; highlightedResource marks the currency the player ran short of.
    /// </summary>
    public void Setup(StoreCategory category, bool showBackButton, bool isGsStore, LocalUser.UserResoureType highlightedResource = LocalUser.UserResoureType.none)
    {
        m_CurrentMenuState = category;
        m_ShowBackButton = showBackButton;
        m_IsGsStore = isGsStore;
        m_HighlightedResource = highlightedResource;
        foreach (Transform line in m_ItemList)
        {
            Destroy(line.gameObject);
        }
        List<GSStoreItems> items = GSStoreItems.ByTabId((int)category);
        if (items == null)
        {
            return;
        }
        foreach (GSStoreItems item in items)
        {
            if (item.isStoreEventItem ? item.isVisible : StoreDB.IsItemVisible(item))
            {
                GameObject line = new GameObject("Item_" + item.id, typeof(RectTransform), typeof(Text), typeof(Button));
                line.transform.SetParent(m_ItemList, false);
                line.GetComponent<Text>().text = item.localizedDisplayName + " x" + item.descQuantity + ": " + CostText(item);
                int id = int.Parse(item.id);
                line.GetComponent<Button>().onClick.AddListener(() => ButtonBuy(id));
            }
        }
    }

    private static string CostText(GSStoreItems item)
    {
        if (item.IAPID > 0)
        {
            GSIAP iap = GSStaticData<GSIAP>.IDExists(item.IAPID.ToString()) ? GSStaticData<GSIAP>.ByID(item.IAPID.ToString()) : null;
            return iap != null ? "$" + iap.priceDevReference.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : "IAP";
        }
        CraftingDB.CurrencyCost cost = StoreDB.CalculateCraftCosts(item.craftingID).firstCurrencyCost;
        return cost.type == 0 ? "free" : cost.amount + (cost.type == StoreDB.CURRENCY_CROWNS ? " crowns" : " coins");
    }

    public void ButtonTab(StoreCategory category)
    {
        Setup(category, m_ShowBackButton, m_IsGsStore);
    }

    /// <summary>
    /// A store item's buy button.
    /// </summary>
    public void ButtonBuy(int storeItemID)
    {
        GSStoreItems item = StoreDB.GetStoreItem(storeItemID);
        if (item == null)
        {
            return;
        }
        if (item.IAPID > 0)
        {
            ShopPurchaseManager.Instance.BuyIAP(item);
        }
        else
        {
            ShopPurchaseManager.Instance.BuyItem(item, m_CurrentMenuState, ItemBought, ItemRefused, null);
        }
    }

    /// <summary>
    /// A store item's preview button: the pack preview or the item's tab (StoreDB.OpenStoreMenu).
    /// </summary>
    public void ButtonPreview(int storeItemID)
    {
        GSStoreItems item = StoreDB.GetStoreItem(storeItemID);
        if (item != null)
        {
            StoreDB.OpenStoreMenu(item);
        }
    }

    private void ItemBought(GSStoreItems item, ServerObj_Response resp)
    {
        VillageManager.Instance.OpenMenu<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, (RewardSequenceScreen menu) =>
        {
            menu.Setup(resp, RewardSequenceScreen.Skintype.Treasure);
        });
        Setup(m_CurrentMenuState, m_ShowBackButton, m_IsGsStore);
        // A resupply that sent the player here hears of the purchase, and through it the menu that ran short.
        if (VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Resupply))
        {
            VillageManager.Instance.GetMenu<Menu_Resupply>(VillageManager.MenuType.Menu_Resupply).UpdateAfterRessuply();
        }
    }

    private void ItemRefused(GSStoreItems item, ServerObj_Response resp)
    {
        CraftingDB.CraftCosts costs = StoreDB.CalculateCraftCosts(item.craftingID);
        CraftingDB.CurrencyCost cost = costs.firstCurrencyCost;
        if (!StoreDB.CanAfford(costs) && cost.type == StoreDB.CURRENCY_COINS)
        {
            VillageManager.Instance.OpenMenu<menu_OutOfCoins>(VillageManager.MenuType.Menu_OutOfCoins, (menu_OutOfCoins menu) => menu.Setup(cost.amount));
        }
        else if (!StoreDB.CanAfford(costs) && cost.type == StoreDB.CURRENCY_CROWNS)
        {
            VillageManager.Instance.OpenMenu<menu_OutOfCrowns>(VillageManager.MenuType.Menu_OutOfCrowns, (menu_OutOfCrowns menu) => menu.Setup(cost.amount));
        }
        else
        {
            PopupManager.Instance().NewOkayPopup(I2.Loc.ScriptLocalization.TXT_UI_Options_PurchaseIssue, I2.Loc.ScriptLocalization.TXT_UI_Purchase_Error);
        }
    }
}
