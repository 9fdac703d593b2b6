/*
 * Offers to buy the quick-loot stamina that a required amount lacks, priced in crowns at a
 * server-set rate. Unity's per-frame Update recomputes the shortfall, message and cost, and the
 * buy button runs it again before checking. Either a successful or a failed reply closes the menu
 * and hides the loading indicator.
 */
using Constants;
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class menu_OutOfKitsuneChips : GameMenu, IGameMenu
{
    public Text m_MessageText;

    private int m_RequiredKitsuneChips;
    private int m_MissingKitsuneChips;
    private int m_CrownCost;

    static readonly string EXCHANGE_RATE_PROPERTY_ID = "crowns per kitsune chip";

    public void Setup(int amount)
    {
        m_RequiredKitsuneChips = amount;
        Update();
    }

    /// <summary>
    /// With nothing required, the shortfall is zero or below for any non-negative stamina, so the
    /// buy button returns early.
    /// </summary>
    public void Setup()
    {
        m_RequiredKitsuneChips = 0;
        Update();
    }

    public void ButtonBuyKitsuneChips()
    {
        Update();

        if (m_MissingKitsuneChips <= 0 || !BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.gold, m_CrownCost, true))
        {
            return;
        }

        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        Singleton<LoadingManager>.Instance.ShowSmallLoad(0.6f);
        ServerManager.Instance.SendMSG_buyKitsuneChips(m_MissingKitsuneChips, OnKitsuneChipsPurchased);
    }

    public void ButtonShop()
    {
        // Only plays the sound and closes; no shop is opened.
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        CloseMenu();
    }

    void OnKitsuneChipsPurchased(ServerObj_Response response)
    {
        if (response != null && response.success)
        {
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_quest_rewards_scoop");
        }

        CloseMenu();
        Singleton<LoadingManager>.Instance.HideSmallLoad();
    }

    void Update()
    {
        // The shortfall is the chips required less those held (kitsune chips are quick-loot energy).
        m_MissingKitsuneChips = m_RequiredKitsuneChips - Mathf.FloorToInt(Singleton<QuickLootStaminaManager>.Instance.GetQuickLootStamina());
        m_MessageText.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_OutOfCurrency_KitsuneMessage;
        // Held stamina is floored first: required 10 with 3.7 held leaves 7 missing, and at a rate
        // of 2.5 the cost is ceil(17.5) = 18.
        m_CrownCost = Mathf.CeilToInt(m_MissingKitsuneChips * GSProperties.ByIdAsFloat(EXCHANGE_RATE_PROPERTY_ID));
    }

    public void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
        }
    }
}
