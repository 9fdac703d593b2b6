/*
 * Draws one guild titan entry, given by titanId, in one of two modes. Initialize records the
 * guild's selected titan, subscribes CurrencyUpdated and runs ChooseTitan or SelectTitan.
 * SelectTitan shows the selected or switch button for titans in the guild's titanList, and
 * otherwise the lock, cost and unlock button. UnlockTitan either runs the not-enough-coins path or
 * asks GuildManager to unlock, then records the titan locally. CurrencyUpdated keeps the unlock
 * button's state current until an unlock or OnDisable removes the subscription.
 */
using System.Linq;
using Spine.Unity;
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class GodListItem : MonoBehaviour
{
    public enum State
    {
        chooseTitan,
        selectTitan
    }

    public SpriteSwapper titanProperty;
    public Text bonusTitanText;

    public Text levelText;
    public Text costText;

    public GameObject chooseButton;
    public GameObject selectedButton;
    public GameObject switchButton;
    public GameObject unlockButton;
    public GameObject lockImage;

    public SkeletonGraphic unlockAnimation;

    /// <summary>
    /// Titan class ID, used both as the key into titanList and to look up static data.
    /// </summary>
    public int titanId;
    /// <summary>
    /// Set only by SelectTitan for a locked titan; while it is null, CurrencyUpdated does nothing.
    /// </summary>
    private GSGuildTitan titanCost;
    private bool unlockUnaffordable;
    private int currentCost;
    /// <summary>
    /// The guild's currently selected titan ID, compared with titanId to choose the selected or
    /// switch button.
    /// </summary>
    private int currentSelected;

    public void Initialize(int currentSelected, State type=State.chooseTitan)
    {
        this.currentSelected = currentSelected;
        // Removed again in OnDisable and after a successful unlock.
        CurrencyManager.OnCurrencyUpdate += CurrencyUpdated;
        switch (type)
        {
            case State.chooseTitan:
                ChooseTitan();
                break;
            case State.selectTitan:
                SelectTitan();
                break;
        }
    }

    public void SelectTitan()
    {
        if (BlitzHelper.currentUser.guild != null && BlitzHelper.currentUser.guild.guildInfo != null)
        {
            if (BlitzHelper.currentUser.guild.guildInfo.titanList != null && BlitzHelper.currentUser.guild.guildInfo.titanList.Count > 0 && BlitzHelper.currentUser.guild.guildInfo.titanList.ContainsKey(titanId))
            {
                // The entry is found by its titanID field, although ContainsKey above checked the
                // key.
                TitanListData titanData = BlitzHelper.currentUser.guild.guildInfo.titanList.Values.Where(x => x.titanID == titanId).FirstOrDefault();
                if (currentSelected == titanId)
                {
                    selectedButton.SetActive(true);
                }
                else
                {
                    selectedButton.SetActive(false);
                    switchButton.SetActive(true);
                }
                menu_Guild.SetTitanBonusText(bonusTitanText, titanData.titanID, titanData.level);
                levelText.text = "Lv " + titanData.level;
            }
            else
            {
                menu_Guild.SetTitanBonusText(bonusTitanText, titanId, 1);
                lockImage.SetActive(true);
                levelText.text = "Lv 1";

                titanCost = GSGuildTitan.ByID(titanId);
                if (titanCost != null)
                {
                    // The unlock cost is truncated to int for display and for the affordability
                    // check.
                    currentCost = (int)titanCost.unlock_cost_coins;
                    costText.text = currentCost.ToString();
                    // Re-evaluated on every currency change.
                    unlockUnaffordable = !BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, currentCost);
                    UIDesaturater.SetDesaturated(unlockButton, unlockUnaffordable);
                    unlockButton.SetActive(true);
                }
            }
        }
        else
        {
            // Without guild info only level-1 text is shown, and no button is activated.
            levelText.text = "Lv 1";
            menu_Guild.SetTitanBonusText(bonusTitanText, titanId, 1);
        }

        GSCharacter staticData = GSCharacter.ByClassID(titanId);
        if (staticData != null)
        {
            if (titanProperty != null)
            {
                titanProperty.SetSprite(staticData.affinityImage);
            }
        }
        else
        {
            titanProperty.gameObject.SetActive(false);
            bonusTitanText.gameObject.SetActive(false);
            levelText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows level-1 data and the choose button whatever the guild owns.
    /// </summary>
    public void ChooseTitan()
    {
        GSCharacter staticData = GSCharacter.ByClassID(titanId);
        if (staticData != null)
        {
            if (titanProperty != null)
            {
                titanProperty.SetSprite(staticData.affinityImage);
            }
        }
        else
        {
            titanProperty.gameObject.SetActive(false);
            bonusTitanText.gameObject.SetActive(false);
            levelText.gameObject.SetActive(false);
        }

        levelText.text = "Lv 1";
        menu_Guild.SetTitanBonusText(bonusTitanText, titanId, 1);

        chooseButton.SetActive(true);
    }

    public void UnlockTitan()
    {
        if (unlockUnaffordable)
        {
            // Instead of unlocking, this calls UserHasResources again with its third argument
            // true.
            BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, currentCost, true);
        }
        else
        {
            // Input stays blocked until the callback runs, on success and on failure alike.
            Singleton<LoadingManager>.Instance.EnableInputBlocker();
            Singleton<GuildManager>.Instance.UnlockTitan(titanId, (resp) =>
            {
                if (resp.success)
                {
                    // Adding the titan locally at level 1 lets later SelectTitan calls treat it as
                    // unlocked; a guild with no titan list yet gets one.
                    if (BlitzHelper.currentUser.guild.guildInfo.titanList == null)
                    {
                        BlitzHelper.currentUser.guild.guildInfo.titanList = new System.Collections.Generic.Dictionary<int, TitanListData>();
                    }
                    // Keyed by titanId, matching the ContainsKey check in SelectTitan.
                    BlitzHelper.currentUser.guild.guildInfo.titanList.Add(titanId, new TitanListData(BlitzHelper.currentUser.guild.guildInfo.guildID, 0, titanId, 0, 1, 0));
                    unlockButton.SetActive(false);
                    lockImage.SetActive(false);
                    switchButton.SetActive(true);
                    unlockAnimation.enabled = true;
                    unlockAnimation.Initialize(true);
                    // Unsubscribing here keeps CurrencyUpdated from showing the unlock button
                    // again after the unlock.
                    CurrencyManager.OnCurrencyUpdate -= CurrencyUpdated;
                }
                else
                {
                    // On failure the entry is left unchanged; only the input blocker is lifted.
                    Debug.LogError("Error trying to purchase titan ID = " + titanId);
                }
                Singleton<LoadingManager>.Instance.DisableInputBlocker();
            });
        }
    }

    void OnDisable()
    {
        CurrencyManager.OnCurrencyUpdate -= CurrencyUpdated;
    }

    private void CurrencyUpdated(long crownChange, long coinChange, string source)
    {
        // The change amounts are ignored; cost and affordability are simply re-read.
        if (titanCost != null)
        {
            currentCost = (int)titanCost.unlock_cost_coins;
            costText.text = currentCost.ToString();
            unlockUnaffordable = !BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, currentCost);
            UIDesaturater.SetDesaturated(unlockButton, unlockUnaffordable);
            unlockButton.SetActive(true);
        }
    }
}
