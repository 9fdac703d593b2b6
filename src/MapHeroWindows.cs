using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The hero picker's four team windows, each showing the picked hero's 3D model.
/// </summary>
public class MapHeroWindows : MonoBehaviour
{
    /// <summary>
    /// A button that also reports a long press.
    /// </summary>
    public class HoldButton : Button
    {
        public UnityEvent onHold = new UnityEvent();
    }

    /// <summary>
    /// One team window, a component on the window's object.
    /// </summary>
    public class HeroWindow : MonoBehaviour
    {
        public GameObject m_InfoWindow;
        public HoldButton m_ClearButton;
        public Transform m_HeroAnchor;
        public ZoopAnimation m_LoadingSpinner;
        public Camera m_Camera;
        public Image m_Background;
        public GameObject m_EmptyIcon;
        public GameObject m_PetContainer;
        public SpriteSwapper m_PetImage;
        public RankStars m_Rank;
        public Text m_PowerText;
        public GameObject m_EventBanner;
        public Text m_EventBannerText;
        /// <summary>Set while a die rolls a hero into this window.</summary>
        public bool m_RollingDie;
        public float m_FlipTimer;
        public int m_FlipIndex;

        public void SetEventBanner(bool show, string text)
        {
            m_EventBanner.SetActive(show);
            m_EventBannerText.text = text;
        }
    }

    public HeroWindow[] m_Windows;
    public GameObject m_FourthWindowLockIcon;
    public Text m_FourthWindowLockText;

    /// <summary>
    /// Stops every window's die roll.
    /// </summary>
    public void ResetDiceEventAnimations()
    {
        foreach (HeroWindow window in m_Windows)
        {
            window.m_RollingDie = false;
            window.m_FlipTimer = 0f;
            window.m_FlipIndex = 0;
        }
    }
}
