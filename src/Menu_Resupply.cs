using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player how much of a resource is missing and offers the shop tab that sells it.
/// After a purchase, the calling menu refreshes (GameMenu.UpdateAfterRessuply) and the callback
/// runs.
/// </summary>
public class Menu_Resupply : GameMenu, IGameMenu
{
    [SerializeField] private SpriteSwapper m_ItemIcon;
    [SerializeField] private Text m_ItemName;
    [SerializeField] private Text m_AmountText;

    private menu_Shop.StoreCategory m_StoreCategory;
    private GameMenu m_Caller;
    private bool m_CloseAfterPurchase;
    private Action m_OnResupplied;

    /// <summary>
    /// showIcon shows the resource's icon; closeAfterPurchase closes this menu once the resource is
    /// bought.
    /// </summary>
    public void Setup(GSItem item, menu_Shop.StoreCategory storeCategory, int amountNeeded, bool showIcon, GameMenu caller, bool closeAfterPurchase, Action onResupplied)
    {
        m_StoreCategory = storeCategory;
        m_Caller = caller;
        m_CloseAfterPurchase = closeAfterPurchase;
        m_OnResupplied = onResupplied;

        m_ItemIcon.gameObject.SetActive(showIcon);
        if (showIcon && item != null)
        {
            m_ItemIcon.SetSprite(DB.ItemDB.LoadSpriteImageName(item.ID));
        }
        m_ItemName.text = item != null ? item.localizedDisplayName : string.Empty;
        m_AmountText.text = GameUtil.FormatNumber(amountNeeded);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Opens the shop at the tab that sells the resource.
    /// </summary>
    public void ButtonShop()
    {
        VillageManager.Instance.OpenMenu<menu_Shop>(VillageManager.MenuType.Menu_Shop, (menu_Shop menu) =>
        {
            menu.Setup(m_StoreCategory, false, false, LocalUser.UserResoureType.none);
        });
    }

    public override void UpdateAfterRessuply()
    {
        if (m_Caller != null)
        {
            m_Caller.UpdateAfterRessuply();
        }
        if (m_OnResupplied != null)
        {
            m_OnResupplied();
        }
        if (m_CloseAfterPurchase)
        {
            CloseMenu();
        }
    }

    public void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
            VillageManager.Instance.SetTopVisible(true);
        }
    }
}
