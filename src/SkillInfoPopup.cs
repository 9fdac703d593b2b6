/*
 * A skill's details with its upgrade button. tutSkillIsUpgraded is set once an upgrade went through.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillInfoPopup : MonoBehaviour
{
    public Button m_Button;
    public bool tutSkillIsUpgraded;

    private int m_UpgradeCoinCost;

    /// <summary>
    /// Whether the user holds the coins for the shown skill's upgrade.
    /// </summary>
    public bool TutorialCanAffordUpgrade()
    {
        return BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, m_UpgradeCoinCost, false);
    }
}
