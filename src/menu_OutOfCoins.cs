/*
 * Prompts when the player holds less Gold currency than a given amount. Setup computes the
 * shortfall and its crown price, and ButtonBuyCoins asks the server to buy exactly that shortfall.
 * OnCoinsPurchased closes the menu and hides the loading indicator whatever the reply. ButtonShop
 * instead closes the menu and opens the currency shop.
 */
using Constants;
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class menu_OutOfCoins : GameMenu, IGameMenu
{
    private static readonly string EXCHANGE_RATE_PROPERTY_ID = "crowns per coin";

    public Text m_MessageText;
    public Text m_CrownCostText;

    private int m_MissingCoins;
    private int m_CrownCost;

    public void Setup(int amount)
    {
        // Shortfall is amount minus held Gold; e.g. an amount of 500 with 320 held gives 180.
        m_MissingCoins = amount - (int)CurrencyManager.getCurrency(GSConstants.CurrencyType.Gold);
        LocUtil.LocalizeAndAssignText(m_MessageText, "TXT_SCRIPTS_OutOfCurrency_CoinsMessage", ColorUtility.ToHtmlStringRGBA(ColorConstants.outOfResources), GameUtil.FormatNumber(m_MissingCoins));
        // Crown cost rounds up: at an exchange rate of 0.3, 180 missing costs ceil(54.0) = 54,
        // while 181 costs ceil(54.3) = 55.
        m_CrownCost = Mathf.CeilToInt(m_MissingCoins * GSProperties.ByIdAsFloat(EXCHANGE_RATE_PROPERTY_ID));
        m_CrownCostText.text = GameUtil.FormatNumber(m_CrownCost);
        m_CrownCostText.color = BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.gold, m_CrownCost) ? Color.white : ColorConstants.outOfResources;
    }

    public void ButtonBuyCoins()
    {
        // If the check fails the menu just closes; otherwise the request buys the shortfall
        // computed in Setup.
        if (!BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.gold, m_CrownCost, true))
        {
            CloseMenu();
            return;
        }

        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        Singleton<LoadingManager>.Instance.ShowSmallLoad(0.6f);
        ServerManager.Instance.SendMSG_buyCoins(m_MissingCoins, OnCoinsPurchased);
    }

    public void ButtonShop()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        CloseMenu();
        VillageManager.Instance.ButtonShopCurrencies(LocalUser.UserResoureType.coins);
    }

    void OnCoinsPurchased(ServerObj_Response response)
    {
        if (response != null && response.success)
        {
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_quest_rewards_scoop");
        }

        CloseMenu();
        Singleton<LoadingManager>.Instance.HideSmallLoad();
    }

    public void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
        }
    }
}
