/*
 * Sells a stamina refill, a store item bought through the village crafting request. It shows
 * current stamina, a fill bar and the time until full. Setup loads the item and its cost and sets
 * the bar without animation. Update refreshes the figures once a second and grows the bar
 * smoothly. A successful purchase plays a burst animation and a flying sprite, refreshes the
 * display, then closes the menu after 2.5 seconds.
 */
using DB;
using ServerObjects;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class menu_OutOfPVEStamina : GameMenu, IGameMenu
{
    const int staminaStoreItemID = 90301;
    GSStoreItems m_StoreObj;

    [SerializeField] private Text m_TxtStamAmount;
    [SerializeField] private Text m_TxtCost;
    [SerializeField] private Text m_TxtRefillTime;
    [SerializeField] private Text m_TxtCurrentStam;
    [SerializeField] private Transform m_StamFlySpawn;
    [SerializeField] private Image m_ProgressBar;
    [SerializeField] private Button m_RefillButton;
    [SerializeField] private UIDesaturater m_RefillButtonDesaturator;
    [SerializeField] private SkeletonGraphic m_BuyAnimation;
    [SerializeField] private RectTransform m_RtransFlyTarget;

    const float closeTimeAfterBuy = 2.5f;
    const float updateCheckMax = 1f;
    /// <summary>
    /// barFillCurrent is what the bar shows; barFillTarget is the clamped stamina fraction it grows
    /// toward.
    /// </summary>
    float barFillCurrent = 0f;
    float barFillTarget = 0f;
    const float barFillSpeed = 1.3f;

    float currStam;
    float maxStam;

    /// <summary>
    /// Starts at the limit, so the first Update refreshes at once.
    /// </summary>
    float updateCheck = updateCheckMax;

    /// <summary>
    /// Call to initialize this menu's visuals
    /// </summary>
    public void Setup()
    {
        m_StoreObj = DB.StoreDB.GetStoreItem(staminaStoreItemID);
        m_TxtStamAmount.text = "x" + m_StoreObj.descQuantity;
        // set cost
        CraftingDB.CraftCosts staminaCraftCost = DB.StoreDB.CalculateCraftCosts(m_StoreObj.craftingID);
        DB.StoreDB.DisplayCost(staminaCraftCost, null, m_TxtCost);

        UpdateDisplay(false);
        // The bar opens at the current fraction, e.g. 0.6 for 30 of 50 stamina, instead of filling
        // from empty.
        barFillTarget = Mathf.Clamp(currStam / maxStam, 0f, 1f);
        m_ProgressBar.fillAmount = barFillTarget;
    }

    void Update()
    {
        updateCheck += Time.deltaTime;

        if (updateCheck >= updateCheckMax)
        {
            UpdateDisplay(true);
            updateCheck = 0.0f;
        }

        // The bar only grows, at 1.3 fill per second, so going from empty to full takes about 0.77
        // seconds.
        if (barFillCurrent < barFillTarget)
        {
            barFillCurrent = Mathf.Clamp(barFillCurrent + Time.deltaTime * barFillSpeed, 0f, 1f);
        }

        m_ProgressBar.fillAmount = barFillCurrent;
    }

    IEnumerator StartClose()
    {
        // Gives the buy effects closeTimeAfterBuy seconds before the menu closes.
        yield return new WaitForSeconds(closeTimeAfterBuy);
        CloseMenu();
        yield return null;
    }

    /// <summary>
    /// Called from button press
    /// </summary>
    public void Button_BuyEnergy()
    {
        // fail cases:
        if (m_StoreObj == null)
            return;
        
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

        // use standard craft buying for this:
        if (m_StoreObj.craftingID > 0)
        {
            CraftingDB.CraftCosts staminaCraftCost = StoreDB.CalculateCraftCosts(m_StoreObj.craftingID);

            // If the cost can't be afforded, only the button sound plays.
            if (StoreDB.CanAfford(staminaCraftCost))
            {
                // The button is greyed during the request so it can't be pressed again; a failed
                // or null reply restores it.
                m_RefillButton.interactable = false;
                m_RefillButtonDesaturator.SetGreyscaled(true);
                ServerManager.Instance.SendMSG_villageCraft(m_StoreObj.craftingID, "OutOfStaminaMenu", -10, delegate(ServerObj_Response resp)
                {
                    if (resp != null && resp.success)
                    {
                        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_character_rankup_shine");
                        m_BuyAnimation.gameObject.SetActive(true);
                        m_BuyAnimation.AnimationState.SetAnimation(0, "In", false);
                        UpdateDisplay(true);
                        SpriteFlyer.CreateStaminaFlyingSprite(SpriteFlyer.FlyerAnimType.BurstAndFlyToPoint, m_StamFlySpawn, m_RtransFlyTarget);
                        StartCoroutine(StartClose());
                    }
                    else
                    {
                        m_RefillButton.interactable = true;
                        m_RefillButtonDesaturator.SetGreyscaled(false);
                    }
                });
            }
        }
        else
        {
            Debug.LogError("[out of PVE stamina menu] no crafting ID found for storeItem: " + staminaStoreItemID);
        }
    }

    void UpdateDisplay( bool animateFill )
    {
        currStam = Singleton<StaminaManager>.Instance.GetStamina();
        maxStam = Singleton<StaminaManager>.Instance.GetStaminaMax();

        // Both values are floored for display, e.g. 37.6 of 50 shows as 37/50.
        m_TxtCurrentStam.text = Mathf.Floor(currStam) + "/" + Mathf.Floor(maxStam);

        float newPercent = Mathf.Clamp(currStam / maxStam, 0, 1);
        barFillTarget = newPercent;
        // Without animation the bar jumps to the new fraction; with it, Update grows the bar
        // toward it.
        if (!animateFill)
        {
            barFillCurrent = newPercent;
        }

        // A full bar shows the energy-full label and greys the refill button; otherwise the label
        // counts down whole seconds until full.
        if (barFillTarget >= 1.0f)
        {
            m_TxtRefillTime.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_OutOfStamina_EnergyFull.ToUpper();
            m_RefillButton.interactable = false;
            m_RefillButtonDesaturator.SetGreyscaled(true);
        }
        else
        {
            m_TxtRefillTime.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_OutOfStamina_FillsIn.ToUpper() + " <color=#00CCFF>" + TimeStringConverter.SecToString((int)Singleton<StaminaManager>.Instance.GetSecondsUntilFullStam(), TimeStringConverter.timeFormat.dayHourMinSec_Letters) + "</color>";
        }
    }

    public void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
        }
    }
}
