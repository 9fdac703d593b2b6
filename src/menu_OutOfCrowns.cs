/*
 * Shows how much Crown currency the player lacks for an amount, and offers a shop button that
 * closes the menu and opens the currency shop for the gold resource type.
 */
using Constants;
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class menu_OutOfCrowns : GameMenu, IGameMenu
{
    public Text m_MessageText;

    int m_MissingCrowns;

    public void Setup(int amount)
    {
        // No clamp is applied, so an amount already covered yields zero or a negative shortfall.
        m_MissingCrowns = amount - (int)CurrencyManager.getCurrency(GSConstants.CurrencyType.Crown);
        LocUtil.LocalizeAndAssignText(m_MessageText, "TXT_SCRIPTS_OutOfCurrency_CrownsMessage", ColorUtility.ToHtmlStringRGBA(ColorConstants.outOfResources), GameUtil.FormatNumber(m_MissingCrowns));
    }

    public void ButtonShop()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        CloseMenu();
        VillageManager.Instance.ButtonShopCurrencies(LocalUser.UserResoureType.gold);
    }

    public void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
        }
    }
}
