/*
 * Shows and hides sections of the village top bar. It also keeps an optional extra-item readout,
 * driven by VillageManager's readout override, in step with the user's inventory. Setup applies a
 * visibility set, and UpdateReadout refreshes the extra item's count and icon.
 */
using UnityEngine;
using UnityEngine.UI;

using DB;

public class menu_VillageTop : MonoBehaviour
{
    [SerializeField] GameObject usernameSection;
    [SerializeField] GameObject currencySection;
    [SerializeField] GameObject optionsSection;
    [SerializeField] GameObject pveStamSection;
    [SerializeField] GameObject chatSection;
    [SerializeField] GameObject questList;
    [SerializeField] GameObject quickLootSection;
    [SerializeField] GameObject extraItems;
    [SerializeField] TooltipButton m_TT;
    [SerializeField] SpriteSwapper m_ExtraItemIcon;
    [SerializeField] Text m_TxtExtra;

    [SerializeField] GameObject[] m_ObjectsToFlicker;

    public void Setup(bool rootIsVisible, bool showUsername = true, bool showCurrency = true, bool showOptions = true, bool showPVEStam = true, bool showChat = true, bool showQuests = true, bool showQuickLoot = false, bool showExtraItems = false)
    {

        if (m_ObjectsToFlicker != null)
        {
            // Switching each object off and then on reruns its OnDisable and OnEnable handlers and
            // leaves it active, even if it was inactive before.
            for (int i = 0; i < m_ObjectsToFlicker.Length; i++)
            {
                m_ObjectsToFlicker[i].SetActive(false);
                m_ObjectsToFlicker[i].SetActive(true);
            }
        }

        gameObject.SetActive(rootIsVisible);
        usernameSection.SetActive(showUsername);
        currencySection.SetActive(showCurrency);
        optionsSection.SetActive(showOptions);
        // The extra-item section needs both the flag and an override item; without an override it
        // stays hidden.
        extraItems.SetActive(showExtraItems && VillageManager.Instance.ReadoutOverride != null);

        // The stamina and chat sections may be unassigned, so they are null-checked, unlike the
        // other sections.
        if (pveStamSection != null)
        {
            pveStamSection.SetActive(showPVEStam);
        }

        if (chatSection != null)
        {
            chatSection.SetActive(showChat);
        }

        questList.SetActive(showQuests);
        quickLootSection.SetActive(showQuickLoot);

        if (VillageManager.Instance.ReadoutOverride != null)
        {
            m_TT.GenerateFromItem(ItemDB.GetItem(VillageManager.Instance.ReadoutOverride.item_id));
        }
    }

    public void UpdateReadout()
    {
        if (VillageManager.Instance != null && VillageManager.Instance.ReadoutOverride != null && BlitzHelper.currentUser != null)
        {
            // Shows 0 when the user holds none of the override item.
            m_TxtExtra.text = "" + (BlitzHelper.currentUser.items.ContainsKey(VillageManager.Instance.ReadoutOverride.item_id) ? BlitzHelper.currentUser.items[VillageManager.Instance.ReadoutOverride.item_id] : 0);
            m_ExtraItemIcon.SetSprite(ItemDB.GetItem(VillageManager.Instance.ReadoutOverride.item_id).img);
        }
    }
}
