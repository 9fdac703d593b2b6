/*
 * Drives the village shop end to end: OpenShop enters the village and waits for the shop menu,
 * then each test buys by pressing a row or calling menu_Shop's ButtonBuy or ButtonPreview with an
 * item id. It checks which menu or popup follows and how the player's coins or crowns change.
 * Engine.PurchasesPaid decides whether an in-app purchase is paid. The last test restarts the game
 * during a purchase and shows it is granted after login to the same player.
 */
using UnityEngine;
using UnityEngine.StandIn;
using VALBEVIK;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The shop and in-app purchase jobs (J10, J11) through the real classes in the village: menu_Shop buys through
/// ShopPurchaseManager (villageCraft, storeClaimDailyStoreItem, IAPPurchaser with the billing stand-in and buyIAP).
/// The new player holds 50 crowns and 1000 coins; the store rows are the server stand-in's sample tables.
/// </summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// Product id handed straight to IAPPurchaser.BuyConsumable.
    /// </summary>
    private const string PileOfCrowns = "ca.melvario.erpg.pileofcrowns";

    private void OpenShop()
    {
        EnterVillage();
        Do("press VillageManager/VillageMain/ButtonShop");
        Assert.True(RunUntil(() => VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Shop), 5));
    }

    /// <summary>
    /// The currency dictionary is keyed by the CurrencyType value cast to int.
    /// </summary>
    private static long Currency(CurrencyManager.CurrencyType type)
    {
        return BlitzHelper.currentUser.currency[(int)type];
    }

    private bool MenuOpens(VillageManager.MenuType menu)
    {
        return RunUntil(() => VillageManager.Instance.IsMenuOpen(menu), 5);
    }

    [Fact]
    public void J11_BuyItem_WithCoins_PaysAndShowsTheRewards_ARefusalForWantOfCoinsOpensOutOfCoins()
    {
        OpenShop();
        Assert.Contains("Menu_Shop/m_ItemList/Item_90302: Summon Key Pouch x1: 500 coins", Show());

        // A 500-coin price against 1000 coins leaves 500, which both the stored balance and the
        // village coin text must show.
        Do("press MenuManager/Menu_Shop/m_ItemList/Item_90302");
        Assert.True(MenuOpens(VillageManager.MenuType.Menu_RewardSequence));
        Assert.Equal(500, Currency(CurrencyManager.CurrencyType.coins));
        string shown = Show();
        Assert.Contains("VillageMain/txtCoins: 500", shown);
        Assert.Contains("Menu_RewardSequence/m_Rewards/m_Content/listItem_GenericItem(Clone)/m_QuantityText: x1", shown);
        Do("call RewardSequenceScreen ButtonContinue");

        // With 500 coins left this purchase is refused for want of coins: the out-of-coins menu
        // opens instead of rewards, and the balance stays 500.
        Do("call menu_Shop ButtonBuy 90303");
        Assert.True(MenuOpens(VillageManager.MenuType.Menu_OutOfCoins));
        Assert.False(VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_RewardSequence));
        Assert.Equal(500, Currency(CurrencyManager.CurrencyType.coins));
    }

    [Fact]
    public void J11_DailyStoreItem_IsClaimedOnceADay()
    {
        OpenShop();
        Assert.Contains("Menu_Shop/m_ItemList/Item_90304: Daily Energy Gift x1: free", Show());

        Do("call menu_Shop ButtonBuy 90304");
        Assert.True(MenuOpens(VillageManager.MenuType.Menu_RewardSequence));
        Do("call RewardSequenceScreen ButtonContinue");

        // A second claim of the free daily item is refused with the purchase-issue popup and
        // grants nothing.
        Do("call menu_Shop ButtonBuy 90304");
        Assert.True(RunUntil(() => Show().Contains("PopupManager/Popup/Title: TXT_UI_Options_PurchaseIssue"), 5));
        Assert.False(VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_RewardSequence));
    }

    [Fact]
    public void J10_IAP_TheBillingStandInDeclinesAnUnpaidPurchase()
    {
        OpenShop();
        // The purchaser is already initialized once the shop is open.
        Assert.True(IAPPurchaser.Instance.IsInitialized());

        // PurchasesPaid is left unset, so the purchase is declined and the crowns stay at the
        // starting 50.
        Do("call menu_Shop ButtonBuy 90401");
        Assert.True(RunUntil(() => Show().Contains("PopupManager/Popup/Title: TXT_UI_Options_PurchaseIssue"), 5));
        Assert.False(VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_RewardSequence));
        Assert.Equal(50, Currency(CurrencyManager.CurrencyType.crowns));
    }

    [Fact]
    public void J10_IAP_APaidPurchaseReachesBuyIAPAndGrantsItsItem()
    {
        OpenShop();
        Do("call menu_Shop ButtonPreview 90401");
        Assert.True(MenuOpens(VillageManager.MenuType.Menu_ShopPackPreview));
        Assert.Contains("Menu_ShopPackPreview/m_Title: Pile of Crowns", Show());
        // Paid is switched on only after the preview opens and before its buy button is pressed.
        Engine.PurchasesPaid = true;

        Do("press MenuManager/Menu_ShopPackPreview/ButtonBuy");
        Assert.True(MenuOpens(VillageManager.MenuType.Menu_RewardSequence));
        // 50 starting crowns plus this pack's 500 gives 550.
        Assert.Equal(550, Currency(CurrencyManager.CurrencyType.crowns));
        Assert.Contains("VillageMain/txtCrowns: 550", Show());
        Do("call RewardSequenceScreen ButtonContinue");
        // Continuing past the rewards also closes the pack preview.
        Assert.True(RunUntil(() => !VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_ShopPackPreview), 5));
    }

    [Fact]
    public void J10_IAP_APurchaseThatArrivesBeforeLoginIsQueuedAndReplayedAfterLogin()
    {
        Start();
        // Waiting until the start scene ran guarantees a current user whose ID can be compared
        // after the restart.
        Assert.True(RunUntil(() => BlitzHelper.startSceneRan));
        int player = BlitzHelper.currentUser.ID;
        Engine.PurchasesPaid = true;
        ServerObjects.ServerObj_Response granted = null;
        IAPPurchaser.Instance.BuyConsumable(PileOfCrowns, (product, resp) => granted = resp, null);

        // The game restarts before the store answers: the purchase arrives while logged out.
        StartSceneManager.RestartGame();
        // Two frames after the restart the player is logged out and the purchase callback has not
        // fired, so the grant is still held.
        Engine.Frame();
        Engine.Frame();
        Assert.False(LoginManager.loggedIn);
        Assert.Null(granted);

        // The held purchase completes only after the automatic login, granting the crowns to the
        // same player.
        Assert.True(RunUntil(() => granted != null));
        Assert.True(granted.success);
        Assert.Equal(player, BlitzHelper.currentUser.ID);
        Assert.Equal(550, Currency(CurrencyManager.CurrencyType.crowns));
    }
}
