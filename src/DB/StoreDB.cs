using System.Collections.Generic;
using UnityEngine.UI;

namespace DB
{
    /// <summary>
    /// Store lookups: store items by integer ID, the platform IAP rows by IAP ID, recipe costs and
    /// whether the current user can pay them.
    /// </summary>
    public static class StoreDB
    {
        public const int CURRENCY_CROWNS = 1;
        public const int CURRENCY_COINS = 2;

        private static Dictionary<int, GSStoreItems> s_StoreItems;

        /// <summary>
        /// Null for an unknown store item.
        /// </summary>
        public static GSStoreItems GetStoreItem(int storeItemID)
        {
            return GSStaticData<GSStoreItems>.IDExists(storeItemID.ToString()) ? GSStaticData<GSStoreItems>.ByID(storeItemID.ToString()) : null;
        }

        /// <summary>
        /// As GetStoreItem, through an index built on first use.
        /// </summary>
        public static GSStoreItems GetStoreItemFaster(int storeItemID)
        {
            if (s_StoreItems == null)
            {
                s_StoreItems = IDIndex.Of<GSStoreItems>(item => item.ID);
            }
            GSStoreItems found;
            return s_StoreItems.TryGetValue(storeItemID, out found) ? found : null;
        }

        /// <summary>
        /// Shown when the row is marked visible, the user holds its required key (if any) and does
        /// not hold its hide key (if any).
        /// </summary>
        public static bool IsItemVisible(GSStoreItems item)
        {
            LocalUser user = BlitzHelper.currentUser;
            return item.visible == 1
                && (item.reqKey <= 0 || user.keys.ContainsKey(item.reqKey))
                && (item.hideKey <= 0 || !user.keys.ContainsKey(item.hideKey));
        }

        /// <summary>
        /// An in-app purchase opens its pack preview; any other item opens the shop at its tab.
        /// </summary>
        public static void OpenStoreMenu(GSStoreItems item)
        {
            if (item.IAPID > 0)
            {
                VillageManager.Instance.OpenMenu<menu_ShopPackPreview>(VillageManager.MenuType.Menu_ShopPackPreview, (menu_ShopPackPreview menu) => menu.Setup(item));
            }
            else
            {
                VillageManager.Instance.OpenMenu<menu_Shop>(VillageManager.MenuType.Menu_Shop, (menu_Shop menu) =>
                {
                    menu.Setup((menu_Shop.StoreCategory)item.tabID, false, false, LocalUser.UserResoureType.none);
                });
            }
        }

        /// <summary>
        /// Null for an unknown IAP ID.
        /// </summary>
        public static GSIAPDataAndroid GetAndroidIAP(int IAPID)
        {
            return GSStaticData<GSIAPDataAndroid>.IDExists(IAPID.ToString()) ? GSStaticData<GSIAPDataAndroid>.ByID(IAPID.ToString()) : null;
        }

        /// <summary>
        /// Null for an unknown IAP ID.
        /// </summary>
        public static GSIAPDataIOS GetIOSIAP(int IAPID)
        {
            return GSStaticData<GSIAPDataIOS>.IDExists(IAPID.ToString()) ? GSStaticData<GSIAPDataIOS>.ByID(IAPID.ToString()) : null;
        }

        /// <summary>
        /// The recipe's currency and item costs; empty for an unknown recipe.
        /// </summary>
        public static CraftingDB.CraftCosts CalculateCraftCosts(int craftingID)
        {
            CraftingDB.CraftCosts costs = new CraftingDB.CraftCosts();
            List<GSCraftingRequirement> requirements = CraftingDB.GetCraftingRequirement(craftingID);
            if (requirements == null)
            {
                return costs;
            }
            foreach (GSCraftingRequirement requirement in requirements)
            {
                if (requirement.craftingReqType == CraftingDB.REQUIREMENT_TYPE_CURRENCY)
                {
                    CraftingDB.CurrencyCost cost = new CraftingDB.CurrencyCost();
                    cost.type = requirement.reqKey;
                    cost.amount = requirement.reqVal;
                    costs.currencyCosts.Add(cost);
                }
                else if (requirement.craftingReqType == CraftingDB.REQUIREMENT_TYPE_ITEM)
                {
                    int quantity;
                    costs.itemCosts.TryGetValue(requirement.reqKey, out quantity);
                    costs.itemCosts[requirement.reqKey] = quantity + requirement.reqVal;
                }
            }
            costs.firstCurrencyCost = costs.currencyCosts.Count > 0 ? costs.currencyCosts[0] : costs.firstCurrencyCost;
            return costs;
        }

        /// <summary>
        /// True when the user has every currency and item the costs name.
        /// </summary>
        public static bool CanAfford(CraftingDB.CraftCosts costs)
        {
            LocalUser user = BlitzHelper.currentUser;
            foreach (CraftingDB.CurrencyCost cost in costs.currencyCosts)
            {
                if (cost.type == CURRENCY_CROWNS && !user.UserHasResources(LocalUser.UserResoureType.gold, cost.amount))
                {
                    return false;
                }
                if (cost.type == CURRENCY_COINS && !user.UserHasResources(LocalUser.UserResoureType.coins, cost.amount))
                {
                    return false;
                }
            }
            foreach (KeyValuePair<int, int> itemCost in costs.itemCosts)
            {
                int owned;
                user.items.TryGetValue(itemCost.Key, out owned);
                if (owned < itemCost.Value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the first currency cost's amount ("0" when free) and, when an icon is given,
        /// shows that currency's icon.
        /// </summary>
        public static void DisplayCost(CraftingDB.CraftCosts costs, SpriteSwapper currencyIcon, Text costText)
        {
            CraftingDB.CurrencyCost cost = costs.firstCurrencyCost;
            costText.text = cost.amount.ToString();
            if (currencyIcon != null && cost.type > 0)
            {
                currencyIcon.SetSprite(cost.type == CURRENCY_CROWNS ? "UI_Eco_Crown" : "UI_Eco_Coin");
            }
        }

        public static void Reset()
        {
            s_StoreItems = null;
        }
    }
}
