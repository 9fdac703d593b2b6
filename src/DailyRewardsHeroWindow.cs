/*
 * The village's hero window used by the daily rewards calendar: the featured hero, the calendar
 * progress and the reset countdown. m_HeroWindow follows whichever placeholder the calendar layout
 * gives it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardsHeroWindow : MonoBehaviour
{
    public UITargetFollower m_HeroWindow;
    public GameObject m_ResetPanel;
    public Text m_ResetTimeText;
    public Text m_ProgressText;
    public Image m_ProgressBar;
    [SerializeField] private SpriteSwapper m_HeroImage;
    [SerializeField] private Text m_HeroName;

    public void LoadHero(GSCharacter hero)
    {
        m_HeroImage.SetSprite(hero.image);
        m_HeroName.text = hero.localizedDisplayName;
    }
}
