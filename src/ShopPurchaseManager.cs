/*
 * Handles store purchases and what follows them. BuyIAP and BuyIAPAndroid show a small loading
 * indicator and pass the product ID to the scene's IAPPurchaser, together with closures built by
 * OnSuccessCallback and OnFailureCallback. Those closures hide the indicator, open the reward
 * sequence or an error popup, and report true or false to the caller. BuyItem sends a server
 * message and routes the response to ItemBought for analytics, the caller's callbacks and a
 * currency refresh.
 */
using System;
using Core;
using DB;
using ServerObjects;
using VALBEVIK;
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopPurchaseManager : Singleton<ShopPurchaseManager>
{
    /// <summary>
    /// Resolves the Android product ID from the item's IAPID and takes the Android path.
    /// </summary>
    public void BuyIAP(GSStoreItems selectedStoreObj, Action<bool> onComplete = null)
    {
        Debug.Log("ShopPurchaseManager.BuyIAP: Starting iap of \"" + selectedStoreObj.name + "\"\n timestamp " + Time.realtimeSinceStartup);
        BuyIAPAndroid(StoreDB.GetAndroidIAP(selectedStoreObj.IAPID).productID, selectedStoreObj, onComplete);
    }

    public void BuyGSIAPDataIOS(string productID, GSStoreItems selectedStoreObj, Action<bool> onComplete = null)
    {
        Singleton<LoadingManager>.Instance.ShowSmallLoad(0.6f, null, -1f);
        Debug.Log("ShopPurchaseManager.BuyGSIAPDataIOS: Starting iap of \"" + selectedStoreObj.name + "\"\n timestamp " + Time.realtimeSinceStartup);
        Singleton<LoadingManager>.Instance.HideSmallLoad();
        if (onComplete != null)
        {
            onComplete(false);
        }
        CurrencyManager.updateCurrency(BlitzHelper.currentUser.currency, "BuyIap");
    }

    /// <summary>
    /// Needs an IAPPurchaser in the scene. The loading indicator stays up until one of the two
    /// callbacks hides it.
    /// </summary>
    public void BuyIAPAndroid(string productID, GSStoreItems selectedStoreObj, Action<bool> onComplete = null)
    {
        Singleton<LoadingManager>.Instance.ShowSmallLoad(0.6f, null, 0f);
        Debug.Log("ShopPurchaseManager.BuyIAPAndroid: Starting iap of \"" + selectedStoreObj.name + "\"\n timestamp " + Time.realtimeSinceStartup);
        FindObjectOfType<IAPPurchaser>().BuyConsumable(productID, OnSuccessCallback(selectedStoreObj, onComplete), OnFailureCallback(onComplete));
    }

    /// <summary>
    /// Items of a daily store event are claimed by event item and schedule IDs. Every other item is
    /// crafted from its craftingID through the store. Both paths end in ItemBought with the server
    /// response.
    /// </summary>
    public void BuyItem(GSStoreItems selectedItem, menu_Shop.StoreCategory currentTab, Action<GSStoreItems, ServerObj_Response> onSuccess, Action<GSStoreItems, ServerObj_Response> onFailed, Action<GSStoreItems, ServerObj_Response> onComplete)
    {
        if (selectedItem.storeEvent != null && selectedItem.storeEvent.daily == 1)
        {
            // A missing event item or schedule sends an empty ID instead of throwing, and the
            // assert logs the problem.
            string storeEventItemId = ((selectedItem.storeEventItem != null) ? selectedItem.storeEventItem.id : "");
            Debug.Assert(selectedItem.storeEventItem != null, Str.Build("ShopPurchaseManager.BuyItem() ", selectedItem.name, " has null storeEventItem"));
            string storeEventScheduleId = ((selectedItem.storeEvent.schedule != null) ? selectedItem.storeEvent.schedule.id : "");
            Debug.Assert(selectedItem.storeEvent.schedule != null, Str.Build("ShopPurchaseManager.BuyItem() ", selectedItem.name, " has null schedule"));
            ServerManager.Instance.SendMSG_storeClaimDailyStoreItem(storeEventItemId, storeEventScheduleId, delegate (ServerObj_Response resp)
            {
                ItemBought(selectedItem, resp, currentTab, onSuccess, onFailed, onComplete);
            });
        }
        else
        {
            ServerManager.Instance.SendMSG_villageCraft(selectedItem.craftingID, "store", -10, delegate (ServerObj_Response resp)
            {
                ItemBought(selectedItem, resp, currentTab, onSuccess, onFailed, onComplete);
            }, 1);
        }
    }

    private void ItemBought(GSStoreItems selectedItem, ServerObj_Response resp, menu_Shop.StoreCategory currentTab, Action<GSStoreItems, ServerObj_Response> onSuccess, Action<GSStoreItems, ServerObj_Response> onFailed, Action<GSStoreItems, ServerObj_Response> onComplete)
    {
        CraftingDB.CraftCosts craftCosts = StoreDB.CalculateCraftCosts(selectedItem.craftingID);
        // Currency label for analytics: cost type 1 reads Crowns, 2 reads Coins, and any other
        // type reads Unknown.
        string text = ((craftCosts.firstCurrencyCost.type == 1) ? "Crowns" : ((craftCosts.firstCurrencyCost.type != 2) ? "Unknown" : "Coins"));
        string itemName = "craftingID_" + selectedItem.craftingID;
        if (resp != null)
        {
            // Reward count for analytics: the sum of item quantities, plus one per unit and one
            // per pet. Example: items of quantity 3 and 2 plus one unit give 6.
            int num = 0;
            if (resp.itemsAdded != null)
            {
                foreach (itemsAddedObj item in resp.itemsAdded)
                {
                    num += item.quantity;
                }
            }
            if (resp.unitsAdded != null)
            {
                num += resp.unitsAdded.Count;
            }
            if (resp.petAdded != null)
            {
                foreach (Pet petAdded in resp.petAdded)
                {
                    num++;
                }
            }
            // A purchase succeeds only when the server reports success and grants something.
            // Stamina of zero or more, or quick-loot stamina above zero, also counts as a grant.
            bool flag = resp.itemsAdded != null || resp.unitsAdded != null || resp.curAdded != null || resp.petAdded != null || resp.stamina >= 0f || resp.quickLootStamina > 0f;
            if (resp.success && flag)
            {
                Singleton<AnalyticsManager>.Instance.PurchaseMade(selectedItem.name, itemName, num, craftCosts.firstCurrencyCost.amount, text, null, currentTab.ToString());
                if (onSuccess != null)
                {
                    onSuccess(selectedItem, resp);
                }
            }
            else
            {
                Singleton<AnalyticsManager>.Instance.PurchaseFailed(selectedItem.name, itemName, num, craftCosts.firstCurrencyCost.amount, text, null, currentTab.ToString());
                if (onFailed != null)
                {
                    onFailed(selectedItem, resp);
                }
            }
        }
        else
        {
            // Without a response, the failure is logged with the item's displayed quantity, and
            // onFailed is not called.
            Singleton<AnalyticsManager>.Instance.PurchaseFailed(selectedItem.name, itemName, selectedItem.descQuantity, craftCosts.firstCurrencyCost.amount, text, null, currentTab.ToString());
        }
        // onComplete and the currency refresh run on every path, whether the purchase succeeded or
        // failed.
        if (onComplete != null)
        {
            onComplete(selectedItem, resp);
        }
        CurrencyManager.updateCurrency(BlitzHelper.currentUser.currency, "BuyItem");
    }

    /// <summary>
    /// Captures the store item and the caller's callback, so the purchaser's success report
    /// finishes the purchase and then reports true.
    /// </summary>
    private Action<Product, ServerObj_Response> OnSuccessCallback(GSStoreItems selectedStoreObj, Action<bool> onComplete)
    {
        return delegate (Product product, ServerObj_Response resp)
        {
            IAPComplete(product, selectedStoreObj, resp);
            if (onComplete != null)
            {
                onComplete(obj: true);
            }
        };
    }

    private Action<Product, string, string> OnFailureCallback(Action<bool> onComplete)
    {
        return delegate (Product product, string productID, string error)
        {
            IAPFailure(error);
            if (onComplete != null)
            {
                onComplete(obj: false);
            }
        };
    }

    /// <summary>
    /// Chooses how to show the rewards. If the bundle preview menu exists, the reward sequence
    /// closes it when finished and the shop is rebuilt on its current tab. Otherwise, if the shop
    /// is on any tab but currencies, the rewards show and the shop is rebuilt. In any other case
    /// only the rewards show.
    /// </summary>
    private void IAPComplete(Product product, GSStoreItems storeObj, ServerObj_Response resp)
    {
        Debug.Log("ShopPurchaseManager.IAPComplete: Finishing iap of \"" + storeObj.name + "\"\n timestamp " + Time.realtimeSinceStartup);
        Singleton<LoadingManager>.Instance.HideSmallLoad();
        menu_Shop shopMenu = VillageManager.Instance.GetMenu<menu_Shop>(VillageManager.MenuType.Menu_Shop);
        menu_ShopPackPreview bundleMenu = VillageManager.Instance.GetMenu<menu_ShopPackPreview>(VillageManager.MenuType.Menu_ShopPackPreview);
        if (bundleMenu == null)
        {
            Debug.LogError("bundleMenu was null");
        }
        else
        {
            Debug.Log("bundleMenu was found!");
        }
        if (bundleMenu != null)
        {
            VillageManager.Instance.OpenMenu<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, delegate (RewardSequenceScreen menu)
            {
                menu.Setup(resp, RewardSequenceScreen.Skintype.Treasure, delegate
                {
                    if (bundleMenu != null)
                    {
                        Debug.Log("Closing the Bundle Menu");
                        bundleMenu.CloseMenu();
                    }
                    else
                    {
                        Debug.Log("There was no bundle Menu to close after the reward sequence");
                    }
                });
            });
            shopMenu.Setup(shopMenu.CurrentMenuState, showBackButton: false, isGsStore: true);
        }
        else if (shopMenu != null && shopMenu.CurrentMenuState != menu_Shop.StoreCategory.currencies)
        {
            VillageManager.Instance.OpenMenu<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, delegate (RewardSequenceScreen menu)
            {
                menu.Setup(resp, RewardSequenceScreen.Skintype.Treasure);
            });
            shopMenu.Setup(shopMenu.CurrentMenuState, showBackButton: false, isGsStore: true);
        }
        else
        {
            VillageManager.Instance.OpenMenu<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, delegate (RewardSequenceScreen menu)
            {
                menu.Setup(resp, RewardSequenceScreen.Skintype.Treasure);
            });
        }
    }

    /// <summary>
    /// Hides the loading indicator shown by BuyIAPAndroid and tells the player through a localized
    /// popup that the purchase failed.
    /// </summary>
    private void IAPFailure(string error)
    {
        Debug.LogWarning("[STORE MENU FIXES TEST] IAP failure: cancelled " + error + "\ntimestamp " + Time.realtimeSinceStartup);
        Singleton<LoadingManager>.Instance.HideSmallLoad();
        PopupManager.Instance().NewOkayPopup(I2.Loc.ScriptLocalization.TXT_UI_Options_PurchaseIssue, I2.Loc.ScriptLocalization.TXT_UI_Purchase_Error);
    }
}
