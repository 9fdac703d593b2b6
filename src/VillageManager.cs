/*
 * Runs the village screen: the top, bottom and left bars, the village buttons, and the menus.
 * Menus are found through MenuManager by MenuType (the menu object's name), opened one at a time
 * or over each other, and closed by type. MenuQueue holds menus to open one after another once the
 * village is built and no queued menu is still open (daily rewards, level-up popups); the village
 * counts as ready once they have all closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class VillageManager : MonoBehaviour
{
    /// <summary>
    /// The village menus. Each name equals the name of its menu object (in the menus scene or the
    /// event menus bundle). NONE marks "no menu".
    /// </summary>
    public enum MenuType
    {
        NONE,
        Menu_AccountName,
        Menu_Challenge,
        Menu_DailyGoalsAndAchievements,
        Menu_DailyRewards,
        Menu_DraftDungeon,
        Menu_EventLeaderboardRewards,
        Menu_EventNews,
        Menu_EventTournament,
        Menu_EventXP,
        Menu_Guild,
        Menu_GuildGifts,
        Menu_GuildGods,
        Menu_GuildHub,
        Menu_GuildMembers,
        Menu_HeroCollection,
        Menu_HeroInfo,
        Menu_HeroSummoner,
        Menu_Map,
        Menu_Mine,
        Menu_Options,
        Menu_OutOfCoins,
        Menu_OutOfCrowns,
        Menu_OutOfKitsuneChips,
        Menu_OutOfPVEStamina,
        Menu_Pvp,
        Menu_PvpLeaderboard,
        Menu_Resupply,
        Menu_RewardSequence,
        Menu_Shop,
        Menu_ShopPackPreview,
        Menu_SideQuests,
        Menu_UserLevelPopup,
        Menu_EventChallenge,
        Menu_EventInvasion,
        Menu_EventBounty,
        Menu_EventProgression,
        Menu_EventArenaChallenge,
        Menu_EventMail,
        Menu_EventReadout,
        Menu_EventReward,
        Menu_EventDice,
        Menu_TieredGacha,
        Menu_EventSharedReward,
        Menu_EventMisc,
        Menu_PvpVersus,
        Menu_PlayerProfile
    }

    public static readonly string VILLAGE_SCENE_BUNDLE = "scene_village";
    public static readonly string MENUS_SCENE_BUNDLE = "scene_villagemenus";
    public static readonly string TUTORIAL_SCENE_BUNDLE = "scene_villagemenus_tutorial";
    public static readonly List<string> REQUIRED_BUNDLE_LIST = new List<string>()
    {
        "menus",
        MenuManager.EVENT_MENUS_BUNDLE_NAME
    };

    /// <summary>
    /// Every menu type except NONE.
    /// </summary>
    public static readonly MenuType[] ALL_MENU_TYPES = Array.FindAll((MenuType[])Enum.GetValues(typeof(MenuType)), t => t != MenuType.NONE);

    public static VillageManager Instance;

    /// <summary>
    /// Menus waiting to be opened, in order. The next one opens once the village is ready and the
    /// previous queued menu has closed.
    /// </summary>
    public static class MenuQueue
    {
        private static readonly Queue<Action> s_Queue = new Queue<Action>();
        private static MenuType s_Current = MenuType.NONE;

        public static void Add<T>(MenuType menuType, Action<T> setup) where T : GameMenu
        {
            s_Queue.Enqueue(delegate
            {
                s_Current = menuType;
                Instance.OpenMenu<T>(menuType, setup);
            });
        }

        public static bool IsEmpty()
        {
            return s_Queue.Count == 0;
        }

        public static void Update(VillageManager village)
        {
            if (s_Current != MenuType.NONE && village.IsMenuOpen(s_Current))
            {
                return;
            }
            s_Current = MenuType.NONE;
            if (s_Queue.Count > 0 && village.m_IsReady)
            {
                s_Queue.Dequeue()();
            }
        }
    }

    [Header("Bars")]
    [SerializeField] private menu_VillageTop m_VillageTop;
    [SerializeField] private GameObject m_VillageBottom;
    [SerializeField] private GameObject m_VillageLeft;
    public menu_VillageMain m_villageMain;

    [Header("Village buttons")]
    public GameObject m_SummonerClickBox;
    public Button m_ButtonStore;
    public Button m_ButtonArena;
    public Button m_ButtonQuests;
    public Button m_ButtonDraftDungeon;
    public TrackingBadgeList m_TrackingBadgeList;
    public DailyRewardsHeroWindow m_DailyRewardsHeroWindow;
    public MapHeroWindows m_MapHeroWindows;

    [Header("Guild")]
    public Camera menuGuildCamera;
    public Camera[] guildGodCameras;
    /// <summary>
    /// Guild language names, indexed by a guild's language number.
    /// </summary>
    public string[] languages;
    /// <summary>
    /// Flag sprite names, indexed by a guild's flag number.
    /// </summary>
    [SerializeField] private string[] m_GuildFlagSprites;

    /// <summary>
    /// The event whose item the top bar's extra readout shows, or null for none.
    /// </summary>
    [HideInInspector] public ReadoutEvent ReadoutOverride;

    private bool m_IsReady;
    private bool m_EntryMenusDone;
    private GameObject m_Village;
    private readonly List<KeyValuePair<MenuType, GameMenu>> m_OpenMenus = new List<KeyValuePair<MenuType, GameMenu>>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        CurrencyManager.OnCurrencyUpdate -= OnCurrencyUpdate;
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Update()
    {
        MenuQueue.Update(this);
    }

    /// <summary>
    /// Builds the village from its prefab once every bundle is loaded, then sets up the menus.
    /// </summary>
    public void StartInitialization(GameObject villagePrefab)
    {
        if (villagePrefab != null)
        {
            m_Village = Instantiate(villagePrefab);
        }
        MenuManager.Get().Initialize();
        m_IsReady = true;
        // The conditional tutorials are checked once the village is ready after each entry.
        IntroTutorialManager.pendingConditionalCheck = true;
        SetTopVisible(true);
        if (m_villageMain != null)
        {
            m_villageMain.VillageLoadingDone();
            OnCurrencyUpdate(0, 0, null);
            m_villageMain.StaminaUpdated(Singleton<StaminaManager>.Instance.GetStamina(), Singleton<StaminaManager>.Instance.GetStaminaMax());
        }
        CurrencyManager.OnCurrencyUpdate += OnCurrencyUpdate;
        Singleton<LoadingManager>.Instance.HideBigLoad();
    }

    // The header shows the balances held after every change.
    private void OnCurrencyUpdate(long crownChange, long coinChange, string source)
    {
        if (m_villageMain != null)
        {
            m_villageMain.CurrencyUpdated(CurrencyManager.getCurrency(CurrencyManager.CurrencyType.crowns), CurrencyManager.getCurrency(CurrencyManager.CurrencyType.coins));
        }
    }

    /// <summary>
    /// The village buttons that open a menu with its setup (wired to the buttons in the scene).
    /// </summary>
    public void ButtonDailyGoals()
    {
        OpenMenu<menu_DailyGoalsAndAchievements>(MenuType.Menu_DailyGoalsAndAchievements, menu => menu.Setup());
    }

    public void ButtonChallenge()
    {
        OpenMenu<menu_Challenge>(MenuType.Menu_Challenge, menu => menu.Setup());
    }

    public void ButtonMine()
    {
        OpenMenu(MenuType.Menu_Mine);
    }

    public void ButtonOptions()
    {
        OpenMenu(MenuType.Menu_Options);
    }

    public void ButtonSideQuests()
    {
        OpenMenu<menu_SideQuests>(MenuType.Menu_SideQuests, menu => menu.Setup());
    }

    /// <summary>
    /// The guild screen, which sends a player in no guild on to the guild hub.
    /// </summary>
    public void ButtonGuild()
    {
        OpenMenu<menu_Guild>(MenuType.Menu_Guild, menu => menu.Setup());
    }

    /// <summary>
    /// True once the village is built and the menus queued on entry have been shown and closed.
    /// </summary>
    public bool IsReady()
    {
        if (m_IsReady && !m_EntryMenusDone)
        {
            m_EntryMenusDone = MenuQueue.IsEmpty() && m_OpenMenus.Count == 0;
        }
        return m_EntryMenusDone;
    }

    /// <summary>
    /// True when no menu is open, so the village itself is on screen.
    /// </summary>
    public bool AtVillageHome()
    {
        return m_OpenMenus.Count == 0;
    }

    /// <summary>
    /// The first open menu of type T, or null when none is open (or there is no village).
    /// </summary>
    public static T TryGetMenu<T>() where T : GameMenu
    {
        if (Instance == null)
        {
            return null;
        }
        foreach (KeyValuePair<MenuType, GameMenu> open in Instance.m_OpenMenus)
        {
            T menu = open.Value as T;
            if (menu != null)
            {
                return menu;
            }
        }
        return null;
    }

    /// <summary>
    /// The menu of that type while it is open, else null.
    /// </summary>
    public T GetMenu<T>(MenuType menuType) where T : GameMenu
    {
        foreach (KeyValuePair<MenuType, GameMenu> open in m_OpenMenus)
        {
            if (open.Key == menuType)
            {
                return open.Value as T;
            }
        }
        return null;
    }

    public bool IsMenuOpen(MenuType menuType)
    {
        foreach (KeyValuePair<MenuType, GameMenu> open in m_OpenMenus)
        {
            if (open.Key == menuType)
            {
                return true;
            }
        }
        return false;
    }

    public void OpenMenu(MenuType menuType)
    {
        OpenMenu<GameMenu>(menuType, null);
    }

    /// <summary>
    /// Shows the menu (a new copy when it is destroyed on close), runs setup on it and lets it set
    /// up the top bar. A menu already open is set up again in place.
    /// </summary>
    public void OpenMenu<T>(MenuType menuType, Action<T> setup) where T : GameMenu
    {
        T menu = GetMenu<T>(menuType);
        if (menu == null)
        {
            T registered = MenuManager.GetMenu<T>(menuType);
            if (registered == null)
            {
                return;
            }
            menu = registered;
            if (registered.DestroyOnClose())
            {
                menu = Instantiate(registered, MenuManager.Get().transform, false);
                menu.Initialize();
            }
            m_OpenMenus.Add(new KeyValuePair<MenuType, GameMenu>(menuType, menu));
        }
        menu.gameObject.SetActive(true);
        menu.transform.SetAsLastSibling();
        if (setup != null)
        {
            setup(menu);
        }
        IGameMenu topConfig = menu as IGameMenu;
        if (topConfig != null)
        {
            topConfig.ChangeTopConfig();
        }
    }

    /// <summary>
    /// Closes the menu of that type if it is open, through the menu's own CloseMenu (OnMenuClose
    /// runs, then the menu is hidden, or destroyed when it is destroyed on close).
    /// </summary>
    public void CloseMenu(MenuType menuType)
    {
        for (int i = m_OpenMenus.Count - 1; i >= 0; i--)
        {
            if (i < m_OpenMenus.Count && m_OpenMenus[i].Key == menuType)
            {
                m_OpenMenus[i].Value.CloseMenu();
            }
        }
    }

    /// <summary>
    /// Forgets a menu that is closing (GameMenu.CloseMenu tells it); the top bar is then as the
    /// open menu last to set it sets it, or as the home screen has it when none does.
    /// </summary>
    public void MenuClosed(GameMenu menu)
    {
        m_OpenMenus.RemoveAll(open => open.Value == menu);
        IGameMenu top = m_OpenMenus.Select(open => open.Value as IGameMenu).LastOrDefault(open => open != null);
        if (top != null)
        {
            top.ChangeTopConfig();
        }
        else
        {
            SetTopVisible(true);
        }
    }

    /// <summary>
    /// Closes every open menu, the most recently opened first.
    /// </summary>
    public void CloseAllMenus()
    {
        while (m_OpenMenus.Count > 0)
        {
            CloseMenu(m_OpenMenus[m_OpenMenus.Count - 1].Key);
        }
    }

    /// <summary>
    /// Shows or hides the top bar and its sections (see menu_VillageTop.Setup). With
    /// showEventReadout the extra-item section shows the count of the running readout event of that
    /// category (ReadoutOverride).
    /// </summary>
    public void SetTopVisible(bool rootIsVisible, bool showUsername = true, bool showCurrency = true, bool showOptions = true, bool showPVEStam = true, bool showChat = true, bool showQuests = true, bool showQuickLoot = false, bool showExtraItems = false, bool showEventReadout = false, ReadoutEvent.ReadoutCategory category = ReadoutEvent.ReadoutCategory.defaulted)
    {
        if (m_VillageTop == null)
        {
            return;
        }
        if (showEventReadout)
        {
            ReadoutOverride = GSSchedule.GetPhaseAll<ReadoutEvent>(ScheduleState.MainPhase).Find(readout => readout.category == category);
        }
        m_VillageTop.Setup(rootIsVisible, showUsername, showCurrency, showOptions, showPVEStam, showChat, showQuests, showQuickLoot, showExtraItems || showEventReadout);
        m_VillageTop.UpdateReadout();
    }

    public void SetBottomVisible(bool visible)
    {
        if (m_VillageBottom != null)
        {
            m_VillageBottom.SetActive(visible);
        }
    }

    public void SetLeftVisible(bool visible)
    {
        if (m_VillageLeft != null)
        {
            m_VillageLeft.SetActive(visible);
        }
    }

    public void UpdateReadout()
    {
        if (m_VillageTop != null)
        {
            m_VillageTop.UpdateReadout();
        }
    }

    /// <summary>
    /// The flag sprite name for a guild's flag number; empty when the number is unknown.
    /// </summary>
    public string GetGuildFlag(int flag)
    {
        if (m_GuildFlagSprites == null || flag < 0 || flag >= m_GuildFlagSprites.Length)
        {
            return string.Empty;
        }
        return m_GuildFlagSprites[flag];
    }

    public void SetGuildCamera(bool active)
    {
        menuGuildCamera.gameObject.SetActive(active);
    }

    public void SetGuildGodCameras(bool active)
    {
        for (int i = 0; i < guildGodCameras.Length; i++)
        {
            guildGodCameras[i].gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Opens the shop on the offers for the missing currency.
    /// </summary>
    public void ButtonShopCurrencies(LocalUser.UserResoureType resourceType)
    {
        OpenMenu<menu_Shop>(MenuType.Menu_Shop, (menu_Shop menu) =>
        {
            menu.Setup(menu_Shop.StoreCategory.deals, false, false, resourceType);
        });
    }

    /// <summary>
    /// Shows a player's profile (menu_PlayerProfile), fetched from the server by the player's id.
    /// </summary>
    public void OpenPlayerProfile(int userID)
    {
        OpenMenu<menu_PlayerProfile>(MenuType.Menu_PlayerProfile, (menu_PlayerProfile menu) =>
        {
            menu.Setup(userID);
        });
    }
}
