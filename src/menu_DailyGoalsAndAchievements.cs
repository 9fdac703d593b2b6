/*
 * Shows a two-tab menu of daily goals and achievements, with only one tab active at a time. The
 * active tab's button moves under the active tab parent, is tinted white and has its quest
 * category marked seen, while the other button is greyed and moved under the inactive parent.
 * Setup loads both lists from QuestManager and opens on daily goals. SetupForTutorial instead
 * locks the tabs and close buttons and lists only the tutorial goal. Closing the menu marks all
 * quests seen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class menu_DailyGoalsAndAchievements : GameMenu, IGameMenu
{
    [SerializeField]
    private Text m_HeaderText;
    [SerializeField]
    private submenu_DailyGoals m_DailyGoalsMenu;
    [SerializeField]
    private submenu_Achievements m_AchievementsMenu;
    [SerializeField]
    private Button m_DailyGoalsTabButton;
    [SerializeField]
    private Button m_AchievementsTabButton;
    [SerializeField]
    private RectTransform m_ActiveTabParent;
    [SerializeField]
    private RectTransform m_InactiveTabParent;
    [SerializeField]
    private Button[] m_CloseButtons;

    private Image m_DailyGoalsTabImage;
    private Image m_AchievementsTabImage;

    private void Awake()
    {
        m_DailyGoalsTabButton.onClick.AddListener(OnDailyGoalsTabButtonClicked);
        m_AchievementsTabButton.onClick.AddListener(OnAchievementsTabButtonClicked);
        // Cached once for the tab tint; GetComponentInChildren also finds an Image on the button
        // itself.
        m_DailyGoalsTabImage = m_DailyGoalsTabButton.GetComponentInChildren<Image>();
        m_AchievementsTabImage = m_AchievementsTabButton.GetComponentInChildren<Image>();

        // Null entries in the close-button array are skipped, here and in SetupForTutorial.
        foreach (Button closeButton in m_CloseButtons)
        {
            if (closeButton != null)
            {
                closeButton.onClick.AddListener(OnCloseButtonClicked);
            }
        }
    }

    public override void OnMenuClose()
    {
        base.OnMenuClose();
        QuestManager.Instance.MarkQuestsSeen();
    }

    public void Setup()
    {
        // During the tutorial the menu is filled by SetupForTutorial, so the regular setup does
        // nothing.
        if (IntroTutorialManager.isTutorial)
            return;

        ActiveQuest[] dailyGoals = QuestManager.Instance.GetVisibleQuests().ToArray();
        ActiveQuest[] achievements = QuestManager.Instance.GetVisibleAchievements().ToArray();
        m_DailyGoalsMenu.Setup(dailyGoals);
        m_AchievementsMenu.Setup(achievements);
        ActivateDailyGoalsTab();
    }

    public void SetupForTutorial()
    {
        // With both tabs and every close button disabled, the player cannot switch tabs or close
        // the menu through these buttons.
        m_DailyGoalsTabButton.interactable = false;
        m_AchievementsTabButton.interactable = false;
        foreach( Button closeButton in m_CloseButtons)
        {
            if (closeButton != null)
            {
                closeButton.interactable = false;
            }
        }

        ActivateDailyGoalsTab();
        int tutorialQuestID = GSProperties.ByIdAsInt("tutorial goal id");
        // Shows only the active quests whose questID equals the tutorial goal id property; if none
        // match, the list is set up empty.
        ActiveQuest[] dailyGoals = BlitzHelper.currentUser.activeQuests.Where(match => (match.questID == tutorialQuestID)).ToArray();
        m_DailyGoalsMenu.Setup(dailyGoals);
    }

    private void ActivateDailyGoalsTab()
    {
        m_HeaderText.text = LocUtil.Localize("TXT_UI_DailyGoals_Title");
        m_DailyGoalsMenu.Activate();
        m_AchievementsMenu.Deactivate();
        m_DailyGoalsTabButton.transform.SetParent(m_ActiveTabParent);
        m_AchievementsTabButton.transform.SetParent(m_InactiveTabParent);

        m_DailyGoalsTabImage.color = Color.white;
        m_AchievementsTabImage.color = Color.grey;
        // Opening a tab marks only that tab's category seen; the other category stays unseen until
        // its tab is opened or the menu closes.
        QuestManager.Instance.MarkQuestsSeen(InGameNotificationManager.NotificationCategory.DailyGoal);
    }

    private void ActivateAchievementsTab()
    {
        m_HeaderText.text = LocUtil.Localize("TXT_UI_Achievements_Title");
        m_DailyGoalsMenu.Deactivate();
        m_AchievementsMenu.Activate();
        m_DailyGoalsTabButton.transform.SetParent(m_InactiveTabParent);
        m_AchievementsTabButton.transform.SetParent(m_ActiveTabParent);

        m_DailyGoalsTabImage.color = Color.grey;
        m_AchievementsTabImage.color = Color.white;
        QuestManager.Instance.MarkQuestsSeen(InGameNotificationManager.NotificationCategory.Achievement);
    }

    private void OnDailyGoalsTabButtonClicked()
    {
        ActivateDailyGoalsTab();
    }

    private void OnAchievementsTabButtonClicked()
    {
        ActivateAchievementsTab();
    }

    private void OnCloseButtonClicked()
    {
        CloseMenu();
    }

    public void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
        }
    }
}
