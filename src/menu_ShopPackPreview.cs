using System.Collections.Generic;
using DB;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the contents of a store pack before it is bought; the buy button starts its in-app
/// purchase (ShopPurchaseManager closes this menu after the reward sequence).
/// </summary>
public class menu_ShopPackPreview : GameMenu
{
    [SerializeField] private Text m_Title;
    [SerializeField] private Text m_Contents;

    private GSStoreItems m_Item;

    public void Setup(GSStoreItems item)
    {
        m_Item = item;
        m_Title.text = item.localizedDisplayName;
        GSIAP iap = GSStaticData<GSIAP>.IDExists(item.IAPID.ToString()) ? GSStaticData<GSIAP>.ByID(item.IAPID.ToString()) : null;
        List<string> contents = new List<string>();
        if (iap != null)
        {
            foreach (CraftingDB.QuantityChanceItem content in CraftingDB.FlattenItemQC(iap.giveItemID))
            {
                contents.Add(content.item.localizedDisplayName + " x" + content.minQuantity);
            }
        }
        m_Contents.text = string.Join(", ", contents);
    }

    public void ButtonBuy()
    {
        ShopPurchaseManager.Instance.BuyIAP(m_Item);
    }
}
