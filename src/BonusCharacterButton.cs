using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One bonus rule of an event menu (a hero, affinity, rarity or race that earns extra points).
/// Tapping it shows the tooltip with all the event's bonuses.
/// </summary>
public class BonusCharacterButton : MonoBehaviour
{
    [SerializeField] private SpriteSwapper m_HeroImage;
    [SerializeField] private Text m_BonusText;
    [SerializeField] private TooltipButton m_Tooltip;

    public void Setup(GSEventPointRules rule, string tooltipTitle, string bonusText)
    {
        if (m_BonusText != null)
        {
            m_BonusText.text = rule.GetBonusText();
        }

        if (m_HeroImage != null)
        {
            GSCharacter hero = rule.Rule == GSEventPointRules.RuleType.HasHero ? GSCharacter.ByClassID(rule.IntVariable) : null;
            m_HeroImage.gameObject.SetActive(hero != null);
            if (hero != null)
            {
                m_HeroImage.SetSprite(hero.image);
            }
        }

        if (m_Tooltip != null)
        {
            m_Tooltip.SetCustomTooltip(tooltipTitle, bonusText);
        }
    }
}
