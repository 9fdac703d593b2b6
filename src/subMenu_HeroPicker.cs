/*
 * Runs a pre-battle team picker in which the player fills up to four slot windows with heroes by
 * tapping or dragging panels from a scroll list, or by dropping event dice that ask the server to
 * roll a hero. One of the SetUpPvp, SetUpPve, SetUpChallengeEventBattle or SetUpDraftDungeonBattle
 * entry points sets the mode flags and then calls SetUp. SetUp builds the enemy panels, empties
 * every slot and calls InitHeroes, which creates the hero panels and restores slot choices
 * remembered in PlayerPrefs. LoadUnit and UnLoadUnit change a slot's unit and normally end by
 * refreshing that window and the team count. Update polls the mouse every frame to drive touches,
 * drags, drops, loading spinners and dice flip animations, and OnDisable writes persistent choices
 * back to PlayerPrefs.
 */
using Core;
using Core.UI;
using DB;
using I2.Loc;
using ServerObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class subMenu_HeroPicker : SubMenu
{
    public static readonly Vector3[] HERO_POSITIONS = { new Vector3(0.0f, -0.9f, 30.0f), new Vector3(-1.5f, -0.9f, 34.0f), new Vector3(-3.0f, -0.9f, 38.0f), new Vector3(-4.5f, -0.9f, 42.0f), new Vector3(-6.0f, -0.9f, 46.0f) };
    /// <summary>
    /// Marks an empty slot in m_SelectedUnits, a slot with no pending load in m_LoadingKeys, and a
    /// missing entry when PlayerPrefs is read.
    /// </summary>
    public static readonly int INVALID_ID = -1;
    /// <summary>
    /// The start button is enabled once the selected count reaches this value; see UpdateCount.
    /// </summary>
    public static readonly int MIN_UNITS = 1;
    /// <summary>
    /// When the selected count reaches this value, UpdateCount disables every hero panel, and the
    /// count text shows it as the denominator, e.g. "3/4".
    /// </summary>
    public static readonly int MAX_UNITS = 4;

    /// <summary>
    /// Sizes the per-slot arrays. SetUp indexes them with every window index of m_MapHeroWindows,
    /// so the window count must not exceed this value.
    /// </summary>
    public static readonly int MAX_SELECTABLE_UNITS = 4;
    /// <summary>
    /// Formatted with the slot index, so slot 2 is stored under "SelectUnitIDInSlot2".
    /// </summary>
    public static readonly String REMEMBER_SELECTED_UNIT_KEY = "SelectUnitIDInSlot{0}";

    /// <summary>
    /// Indices into m_HeroPanels of the panels a die may land on. StartRandomHeroAnimation rebuilds
    /// it, and Update uses its count as the modulus for the flip frame.
    /// </summary>
    private List<int> m_FlipList = new List<int>();
    /// <summary>
    /// Seconds per flip frame during a dice roll animation.
    /// </summary>
    private float m_FlipInterval = 0.1f;
    /// <summary>
    /// A roll animation lasts at least this many seconds, even when the server answers sooner.
    /// </summary>
    private float m_FlipAnimationMinDuration = 1f;

    public float m_CharacterScale = 1f;
    public float m_MaxCharacterHeight = 4f;

    public Text m_LocationNameText;
    public Text m_MissionNameText;
    public Text m_UnitCountText;
    public Text m_TeamPowerText;
    public Text m_EnemyPowerText;
    public Button m_StartGameButton;

    public Image m_LeftEdgeGradient;
    public Image m_RightEdgeGradient;

    public MapHeroPanel m_UnitPanelPrefab;
    public ScrollRect m_ScrollRect;

    public MapHeroPanel m_EnemyPanelPrefab;
    public ScrollBox m_EnemyScrollBox;

    public Material m_DesaturateMaterial;
    public Image[] m_FriendIcons = new Image[0];
    public Image[] m_OpponentProperties = new Image[0];

    public SimpleCharacterPortrait m_DraggableUnitTile;

    public GameObject m_TutorialFightGlow;

    private List<MapHeroPanel> m_HeroPanels = new List<MapHeroPanel>();
    /// <summary>
    /// 3D model currently shown in each slot, or null. Filled by the LoadUnit load callback.
    /// </summary>
    private GameObject[] m_HeroObjects = new GameObject[MAX_SELECTABLE_UNITS];
    /// <summary>
    /// Class ID whose model was loaded for each slot, or 0 after UnLoadUnit. It is handed back to
    /// MenuModelLoader.Unload3DModel.
    /// </summary>
    private int[] m_LoadedUnits = new int[MAX_SELECTABLE_UNITS];
    private int[] m_SelectedUnits = new int[MAX_SELECTABLE_UNITS];
    /// <summary>
    /// Key of the latest load request per slot. A load callback whose key no longer matches drops
    /// its model.
    /// </summary>
    private int[] m_LoadingKeys = new int[MAX_SELECTABLE_UNITS];
    /// <summary>
    /// True for slots the player filled by hand, false for slots filled by a dice roll. Only true
    /// slots are remembered on disable, and only true slots can be dragged out.
    /// </summary>
    private bool[] m_IsPersistentSelection = new bool[MAX_SELECTABLE_UNITS];
    /// <summary>
    /// XP multiplier a dice roll gave each slot. It is reset on PvE setup and whenever a unit is
    /// dropped onto the slot.
    /// </summary>
    private int[] m_XpMultiplier = new int[MAX_SELECTABLE_UNITS];
    /// <summary>
    /// Stays empty until SetUp sizes it to the window count, so the spinner loop in Update does
    /// nothing before setup.
    /// </summary>
    private bool[] m_WindowsLoading = new bool[0];
    private float[] m_LoadStartTimes = new float[0];
    /// <summary>
    /// Grows by one on each LoadUnit call, so every load request gets a key not used before by this
    /// instance.
    /// </summary>
    private int m_NextLoadingKey;
    private MapHeroWindows m_MapHeroWindows;
    /// <summary>
    /// Seconds left before the friendship icons hide. Any value of zero or less means no countdown
    /// is running.
    /// </summary>
    private float m_FriendIconTimer = -1;
    public menu_Map.MapLocation.Mission m_SelectedMission;
    private bool m_Init;

    /// <summary>
    /// Number of non-empty slots, recomputed by UpdateCount.
    /// </summary>
    private int m_SelectedUnitCount;
    private bool m_InTouch;
    private Vector3 m_InitialTouchPosition = Vector3.zero;
    /// <summary>
    /// Window under the pointer when the current touch began. It is only meaningful while m_InTouch
    /// is true.
    /// </summary>
    private int m_TouchedWindowIndex;
    /// <summary>
    /// Index in m_HeroPanels of the panel being dragged, or -1 when no drag is active.
    /// </summary>
    private int m_DraggingUnitIndex = -1;

    private Action fightPressed;
    private Action backPressed;

    private bool m_IsPvp;
    private bool m_IsEvent;

    private int m_NumWaves = 1;
    /// <summary>
    /// Enemy characters keyed by wave. The number of entries is used as the wave count for the
    /// power multiplier and for m_NumWaves.
    /// </summary>
    private Dictionary<int, List<Character>> enemies = new Dictionary<int, List<Character>>();

    /// <summary>
    /// While set, taps, drags, drops and slot clears only act on slot or panel index 0.
    /// </summary>
    private bool tutorialLock;

    public bool tutorialSlotDone;
    public bool tutorialFightLock;
    public bool tutorialFightPressed;

    public GameObject OutOfKitsune;
    public GameObject m_FightButtonFXEvent;
    public UnityEngine.UI.Text m_FightButtonEventText;

    private bool doneAwake;

    /// <summary>
    /// Set by the first SetUp. OnDisable only writes PlayerPrefs after this, so closing a picker
    /// that was never set up cannot overwrite remembered slots.
    /// </summary>
    private bool m_SetUp;

    /// <summary>
    /// When above zero, InitHeroes shows the draft list instead of owned units, caps how many
    /// panels it creates, and adds no dice panels. Other setups set it to -1.
    /// </summary>
    private int m_DraftCount = -1;

    public bool IsPVPMode()
    {
        return m_IsPvp;
    }

    /// <summary>
    /// SetUp may already have run AwakeSetup when it was called before Awake, and the flag stops a
    /// second run.
    /// </summary>
    void Awake()
    {
        if (!doneAwake)
        {
            AwakeSetup();
        }
    }

    /// <summary>
    /// Binds the shared slot windows owned by VillageManager, resets the slot arrays, and wires
    /// each window's clear button. Listeners are removed before being added, so setting up again
    /// cannot stack handlers.
    /// </summary>
    void AwakeSetup()
    {
        m_MapHeroWindows = VillageManager.Instance.m_MapHeroWindows;

        // Initialize unit selection windows
        for (int i = 0; i < m_SelectedUnits.Length; i++)
        {
            m_SelectedUnits[i] = INVALID_ID;
            m_LoadingKeys[i] = INVALID_ID;
        }

        for (int i = 0; i < m_MapHeroWindows.m_Windows.Length; i++)
        {
            // Copies the loop variable so each delegate captures its own slot index.
            int index = i;

            m_MapHeroWindows.m_Windows[i].m_InfoWindow.SetActive(false);

            m_MapHeroWindows.m_Windows[i].m_ClearButton.onClick.RemoveAllListeners();
            m_MapHeroWindows.m_Windows[i].m_ClearButton.onClick.AddListener(delegate {
                ButtonClearSlot(index);
            });

            m_MapHeroWindows.m_Windows[i].m_ClearButton.onHold.RemoveAllListeners();
            m_MapHeroWindows.m_Windows[i].m_ClearButton.onHold.AddListener(delegate
            {
                OnWindowHold(index);
            });

            // Clear any 3d model
            foreach (Transform oldTransform in m_MapHeroWindows.m_Windows[i].m_HeroAnchor)
            {
                Destroy(oldTransform.gameObject);
            }
        }

        // The drag tile stays hidden until UnitDragStartEvent zooms it in.
        m_DraggableUnitTile.gameObject.SetActive(false);
        doneAwake = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (m_MapHeroWindows != null)
        {
            m_MapHeroWindows.gameObject.SetActive(true);
        }

        // Each subscription here is matched by an unsubscription in OnDisable, so repeated enable
        // and disable cycles leave one handler at a time.
        PetManager.OnPetActivated += OnPetActivated;
        IntroTutorialManager.OnTutorialEnd += UpdateCount;
    }

    /// <summary>
    /// Saves slot choices, destroys the hero panels, hides the models, unloads the loaded classes,
    /// hides the shared windows, and drops the fight and back callbacks.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        if (m_SetUp)
        {
            for (int i = 0; i < m_SelectedUnits.Length; i++)
            {
                // A dice-rolled slot is saved as INVALID_ID, so InitHeroes will not restore it
                // next time.
                if (m_IsPersistentSelection[i])
                {
                    PlayerPrefs.SetInt(string.Format(REMEMBER_SELECTED_UNIT_KEY, i), m_SelectedUnits[i]);
                }
                else
                {
                    PlayerPrefs.SetInt(string.Format(REMEMBER_SELECTED_UNIT_KEY, i), INVALID_ID);
                }
            }
        }

        ClearHeroPanels();

        foreach (GameObject gameObj in m_HeroObjects)
        {
            if (gameObj != null)
            {
                gameObj.SetActive(false);
            }
        }

        // Unloads by the class ID stored for each slot, which is 0 for slots emptied by
        // UnLoadUnit.
        foreach (int modelID in m_LoadedUnits)
        {
            MenuModelLoader.Unload3DModel(modelID);
        }

        if (m_MapHeroWindows != null)
        {
            m_MapHeroWindows.gameObject.SetActive(false);
        }

        // After this, ButtonFight and ButtonBack do not call any callback until the next SetUp
        // stores new ones.
        fightPressed = null;
        backPressed = null;

        PetManager.OnPetActivated -= OnPetActivated;
        IntroTutorialManager.OnTutorialEnd -= UpdateCount;
    }

    /// <summary>
    /// Runs in this order each frame: loading spinners, dice flip animations, dice panel locking,
    /// touch start and drag detection, the dragged tile and its drop, the friendship icon timer,
    /// scroll edge gradients, and the tutorial slot flag. UnitDragStartEvent also calls it
    /// directly.
    /// </summary>
    void Update()
    {
        // Show loading spinners after a short delay
        for (int i = 0; i < m_WindowsLoading.Length; i++)
        {
            // The spinner only appears once a load has run longer than the threshold, and never
            // while the slot is rolling a die. For a load started at time T, it shows once
            // realtime passes T plus the threshold.
            if (m_WindowsLoading[i] && !m_MapHeroWindows.m_Windows[i].m_LoadingSpinner.gameObject.activeSelf && (Time.realtimeSinceStartup - m_LoadStartTimes[i]) > GameUtil.LOADING_SPINNER_THRESHOLD_DURATION && !IsSlotRollingEventDie(i))
            {
                m_MapHeroWindows.m_Windows[i].m_LoadingSpinner.ZoopEvent(true);
            }

            // It waits for any zoop in progress to finish before hiding, so the show and hide
            // animations do not overlap.
            if (!m_WindowsLoading[i] && m_MapHeroWindows.m_Windows[i].m_LoadingSpinner.gameObject.activeSelf && !m_MapHeroWindows.m_Windows[i].m_LoadingSpinner.IsZooping())
            {
                m_MapHeroWindows.m_Windows[i].m_LoadingSpinner.ZoopEvent(false);
            }
        }

        for (int i = 0; i < m_MapHeroWindows.m_Windows.Length; i++)
        {
            if (IsSlotRollingEventDie(i))
            {
                m_MapHeroWindows.m_Windows[i].m_FlipTimer += Time.deltaTime;
                if (m_MapHeroWindows.m_Windows[i].m_FlipTimer > m_FlipInterval)
                {
                    // Picks the flip frame from the elapsed time. With a timer of 0.35 and an
                    // interval of 0.1, floor gives 3, which is frame 3 of a five-entry list. At
                    // 0.52 the floor is 5 and 5 % 5 wraps to frame 0. The count is non-zero
                    // because StartRandomHeroAnimation only marks a slot as rolling when the list
                    // has entries.
                    int index = Mathf.FloorToInt(m_MapHeroWindows.m_Windows[i].m_FlipTimer / m_FlipInterval) % m_FlipList.Count;
                    if (m_MapHeroWindows.m_Windows[i].m_FlipIndex != index)
                    {
                        m_MapHeroWindows.m_Windows[i].m_FlipIndex = index;
                    }
                }

                // The roll ends only after the server has answered and at least the minimum
                // duration has passed. By then a successful response has already loaded the rolled
                // hero with its model hidden, and EndRandomHeroAnimation reveals it.
                if (!m_DiceRollResponsePending && m_MapHeroWindows.m_Windows[i].m_FlipTimer > m_FlipAnimationMinDuration)
                    EndRandomHeroAnimation(i);
            }
        }

        // During a dice event, dice panels are disabled when no hero can be a roll target, and
        // re-enabled when they were locked but still have items.
        var validHeroCount = CountValidHeroes();
        if (DiceEvent.currentEvent != null)
        {
            for (var i = 0; i < m_HeroPanels.Count; i++)
            {
                if (m_HeroPanels[i].IsItem())
                {
                    if (validHeroCount <= 0)
                        m_HeroPanels[i].DisableItem();
                    else if (m_HeroPanels[i].isLocked
                             && m_HeroPanels[i].GetItemCount() > 0)
                        m_HeroPanels[i].EnableItem();
                }
            }
        }

        // A press also dismisses the out-of-stamina notice. A touch starts only inside a slot
        // camera's pixel rect, and the first matching window wins.
        if (Input.GetMouseButtonDown(0))
        {
            if (OutOfKitsune != null)
            {
                ZoopAnimation.StartZoop(OutOfKitsune, false);
            }

            for (int i = 0; i < m_MapHeroWindows.m_Windows.Length; i++)
            {
                if (m_MapHeroWindows.m_Windows[i].m_Camera.pixelRect.Contains(Input.mousePosition))
                {
                    m_InTouch = true;
                    m_TouchedWindowIndex = i;
                    m_InitialTouchPosition = Input.mousePosition;
                    break;
                }
            }
        }

        if (m_InTouch)
        {
            if (!Input.GetMouseButton(0))
            {
                m_InTouch = false;
            }
            else if (Vector3.Distance(Input.mousePosition, m_InitialTouchPosition) > (Screen.width * 0.01f) || !m_MapHeroWindows.m_Windows[m_TouchedWindowIndex].m_Camera.pixelRect.Contains(Input.mousePosition))
            {
                // An index of -1 covers a slot that is empty or holds a unit with no panel.
                // OnWindowDrag checks those cases itself, while a locked panel blocks the drag
                // here.
                int touchedPanelIndex = GetHeroPanelIndex(m_SelectedUnits[m_TouchedWindowIndex]);
                if (touchedPanelIndex == -1 || !m_HeroPanels[touchedPanelIndex].isLocked)
                {
                    OnWindowDrag(m_TouchedWindowIndex);
                }
            }
        }

        if (m_DraggingUnitIndex >= 0)
        {
            // Divides the screen position by the canvas scale so the tile sits under the pointer
            // in canvas units. Releasing the button ends the drag as a drop.
            m_DraggableUnitTile.GetRectTransform().anchoredPosition = Input.mousePosition / Core.Util.GetCanvasScale(m_DraggableUnitTile.GetRectTransform());

            if (!Input.GetMouseButton(0))
            {
                UnitDroppedEvent();
            }
        }

        // Counts down the one-second display that the LoadUnit callback starts, then hides every
        // friendship icon.
        if (m_FriendIconTimer > 0)
        {
            m_FriendIconTimer -= Time.deltaTime;
            if (m_FriendIconTimer <= 0)
            {
                foreach (Image m_FriendIcon in m_FriendIcons)
                {
                    m_FriendIcon.gameObject.SetActive(false);
                }
            }
        }

        if (m_ScrollRect == null)
        {
            m_ScrollRect = GetComponentInChildren<ScrollRect>();
        }
        if (m_ScrollRect != null)
        {
            // When the content is narrower than the viewport, nothing scrolls and both gradients
            // hide. Otherwise the left gradient shows once the list has moved away from its start,
            // and the right gradient shows until it reaches its end.
            if (m_ScrollRect.viewport.rect.width > m_ScrollRect.content.rect.width)
            {
                m_LeftEdgeGradient.gameObject.SetActive(false);
                m_RightEdgeGradient.gameObject.SetActive(false);
            }
            else
            {
                m_LeftEdgeGradient.gameObject.SetActive(m_ScrollRect.normalizedPosition.x > Core.Util.SUPER_LOW_PRECISION_EPSILON);
                m_RightEdgeGradient.gameObject.SetActive(m_ScrollRect.normalizedPosition.x < 1f - Core.Util.SUPER_LOW_PRECISION_EPSILON);
            }
        }

        // Set once three or more slots are filled. Only SetTutorialLock clears it again.
        if (!this.tutorialSlotDone && this.m_SelectedUnitCount >= 3)
        {
            this.tutorialSlotDone = true;
        }
    }

    /// <summary>
    /// Returns the live slot array rather than a copy, so callers see later changes and their
    /// writes change the picker's state.
    /// </summary>
    public int[] GetSelectedUnits()
    {
        return m_SelectedUnits;
    }

    /// <summary>
    /// Limits editing to index 0 and turns off the start button's interactable flag. UpdateCount
    /// changes the button's enabled flag, which is a separate setting.
    /// </summary>
    public void SetTutorialLock()
    {
        this.tutorialSlotDone = false;

        this.tutorialLock = true;
        this.m_StartGameButton.interactable = false;
    }

    /// <summary>
    /// Blocks every slot edit but makes the start button usable and shows the glow that marks it.
    /// </summary>
    public void SetTutorialFightLock()
    {
        this.tutorialFightLock = true;
        this.m_StartGameButton.interactable = true;
        this.m_TutorialFightGlow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Wraps the single enemy list as wave 1. PvP mode also lifts the level lock on the fourth slot
    /// in UpdateUnitWindowState, LoadUnit and HandleItemDrop.
    /// </summary>
    public void SetUpPvp(List<Character> enemies, Action fightPressed, Action backPressed)
    {
        if (this.m_TutorialFightGlow)
        {
            this.m_TutorialFightGlow.gameObject.SetActive(false);
        }

        m_IsPvp = true;
        m_IsEvent = false;
        m_DraftCount = -1;
        SetUp(new Dictionary<int, List<Character>> { { 1, enemies } }, fightPressed, backPressed);
    }

    /// <summary>
    /// With a dice event active, this asks the server to clear rolled heroes and ignores the reply.
    /// It also caches the map from dice item ID to string ID and the player's dice counts before
    /// InitHeroes builds the dice panels from them. Each count is 0 when the player holds none.
    /// </summary>
    public void SetUpPve(menu_Map.MapLocation location, menu_Map.MapLocation.Mission mission, int stamCost, Action fightPressed, Action backPressed)
    {
        if (DiceEvent.currentEvent != null)
        {
            ServerManager.Instance.SendMSG_eventClearRolledHeroes(delegate (ServerObj_Response resp) { });
        }

        if (this.m_TutorialFightGlow)
        {
            this.m_TutorialFightGlow.gameObject.SetActive(false);
        }

        if (DiceEvent.currentEvent != null)
        {
            var whiteDice = 0;
            var goldDice = 0;
            m_DiceStringIDs = new Dictionary<int, string>();
            foreach (var item in DiceEvent.currentEvent.items)
            {
                // Dictionary.Add throws if the event lists the same item ID twice.
                m_DiceStringIDs.Add(item.itemID, item.id);
            }
            if (BlitzHelper.currentUser.items.ContainsKey(WHITE_DICE_ID))
                whiteDice = BlitzHelper.currentUser.items[WHITE_DICE_ID];
            if (BlitzHelper.currentUser.items.ContainsKey(GOLD_DICE_ID))
                goldDice = BlitzHelper.currentUser.items[GOLD_DICE_ID];

            m_WhiteDice = whiteDice;
            m_GoldDice = goldDice;

        }

        for (int i = 0; i < m_XpMultiplier.Length; i++)
        {
            m_XpMultiplier[i] = 0;
        }

        m_SelectedMission = mission;
        m_LocationNameText.text = location.m_LocationName.ToUpper();
        m_MissionNameText.text = string.Format("{0} {1}", location.m_LocationName.ToUpper(), mission.m_MissionName.ToUpper());
        m_MissionNameText.text = mission.m_MissionName;

        var enemies = GSBattleEnemy.GetBattleEnemies(mission.m_BattleID);

        // The notice shows when quick-loot stamina is below 1 and the battle is already beaten.
        // The next mouse press zooms it out in Update.
        if (OutOfKitsune != null && Singleton<QuickLootStaminaManager>.Instance.GetQuickLootStamina() < 1 && BattleDB.BattleIsBeaten(m_SelectedMission.m_BattleID))
            OutOfKitsune.SetActive(true);

        m_IsPvp = false;
        m_IsEvent = false;
        m_DraftCount = -1;
        SetUp(enemies, fightPressed, backPressed);
    }

    /// <summary>
    /// The event flag stops InitHeroes from adding dice panels. useOnlyProperty limits the list to
    /// heroes whose affinity, race or rarity matches it.
    /// </summary>
    public void SetUpChallengeEventBattle(GSChallengeEventBattle challengeBattle, Action fightPressed, Action backPressed, string useOnlyProperty)
    {
        if (this.m_TutorialFightGlow)
        {
            this.m_TutorialFightGlow.gameObject.SetActive(false);
        }

        m_IsPvp = false;
        m_IsEvent = true;
        m_DraftCount = -1;
        var stamCost = BattleDB.GetBattleStaminaCost(challengeBattle.battleID);
        var enemies = GSBattleEnemy.GetBattleEnemies(challengeBattle.battleID);

        SetUp(enemies, fightPressed, backPressed, useOnlyProperty);
    }

    /// <summary>
    /// A draft count above zero makes InitHeroes use the draft list. The event flag is left as the
    /// previous setup set it.
    /// </summary>
    public void SetUpDraftDungeonBattle(Dictionary<int, List<Character>> enemies, Action fightPressed, Action backPressed, int draftCount){
        m_IsPvp = false;
        m_DraftCount = draftCount;
        SetUp(enemies, fightPressed, backPressed);
    }

    /// <summary>
    /// Gives every affinity marker the desaturate material, then clears the material on each marker
    /// whose affinity appears among the enemies. It returns the first displayPower seen for each
    /// enemy class ID across all waves. An affinity missing from PROPERTY_INDICES would throw, and
    /// every index must fall inside m_OpponentProperties.
    /// </summary>
    public Dictionary<int, float> SetupOpponentProperties()
    {
        Dictionary<int, float> enemyPowerByClassID = new Dictionary<int, float>();
        foreach (Image image in this.m_OpponentProperties)
        {
            image.material = this.m_DesaturateMaterial;
        }
        this.m_NumWaves = this.enemies.Count;
        foreach (List<Character> list in this.enemies.Values)
        {
            foreach (Character character in list)
            {
                if (!enemyPowerByClassID.ContainsKey(character.classID))
                {
                    enemyPowerByClassID.Add(character.classID, character.displayPower);
                }
                int index = subMenu_HeroPicker.PROPERTY_INDICES[character.affinity.ToLower()];
                this.m_OpponentProperties[index].material = null;
            }
        }
        return enemyPowerByClassID;
    }

    /// <summary>
    /// Steps run in a set order: first-time binding, storing the enemies and callbacks, enemy
    /// panels, destroying old models, sizing the per-window arrays, emptying every slot, enemy
    /// power, hero panels and event FX. The slots must be empty before InitHeroes so that only
    /// remembered choices are loaded.
    /// </summary>
    public void SetUp(Dictionary<int, List<Character>> enemies, Action fightPressed, Action backPressed, string useOnlyProperty = null)
    {
        if (!doneAwake)
        {
            AwakeSetup();
        }

        m_SetUp = true;
        this.enemies = enemies;
        this.m_EnemyScrollBox.Clear();
        this.fightPressed = fightPressed;
        this.backPressed = backPressed;
        Dictionary<int, float> enemyPowerByClassID = SetupOpponentProperties();
        foreach (int classID in enemyPowerByClassID.Keys)
        {
            MapHeroPanel item = UnityEngine.Object.Instantiate<MapHeroPanel>(this.m_EnemyPanelPrefab);
            // There is one enemy panel per distinct class, showing the power recorded for that
            // class.
            item.SimpleSetUp(classID, enemyPowerByClassID[classID]);
            this.m_EnemyScrollBox.AddItem(item.GetComponent<RectTransform>());
        }

        foreach (GameObject heroObject in this.m_HeroObjects)
        {
            if (heroObject != null)
            {
                Destroy(heroObject);
            }
        }
        // The arrays are sized to the actual window count, and Update's spinner loop relies on
        // this.
        this.m_WindowsLoading = new bool[this.m_MapHeroWindows.m_Windows.Length];
        this.m_LoadStartTimes = new float[this.m_MapHeroWindows.m_Windows.Length];
        this.m_MapHeroWindows.ResetDiceEventAnimations();
        for (int i = 0; i < this.m_MapHeroWindows.m_Windows.Length; i++)
        {
            this.m_WindowsLoading[i] = false;
            this.m_LoadStartTimes[i] = 0f;
            // Empties the slot without unloading its model class. UpdateUnitWindowState then draws
            // the window as empty, or as locked for the fourth slot.
            this.m_SelectedUnits[i] = INVALID_ID;
            this.UpdateUnitWindowState(i);
        }
        // The property name includes the wave count, e.g. "enemy team power multiplier waves 2". A
        // result of 0 is treated as a multiplier of 1.
        float powerMultiplier = GSProperties.ByIdAsFloat("enemy team power multiplier waves " + enemies.Count);
        powerMultiplier = ((powerMultiplier == 0f) ? 1f : powerMultiplier);
        // Each enemy's power is rounded before summing, and the total is multiplied and rounded
        // again. Powers 100.4 and 200.6 give 100 + 201 = 301, and a multiplier of 1.2 makes 361.2,
        // shown as "361".
        this.m_EnemyPowerText.text = Mathf.RoundToInt(enemies.Values.Sum((List<Character> wave) => wave.Sum((Character c) => Mathf.RoundToInt(c.displayPower))) * powerMultiplier).ToString();
        // InitHeroes returns at once if the panels were already built and not cleared since, which
        // OnDisable does through ClearHeroPanels.
        this.InitHeroes(useOnlyProperty);
        this.TryEventFX();
    }

    /// <summary>
    /// Shows the fight button's XP event banner. It only acts when both FX references are set, an
    /// XP event is scheduled, and the player is at least the lowest minimum level among those
    /// events.
    /// </summary>
    public void TryEventFX()
    {
        if (m_FightButtonFXEvent != null && m_FightButtonEventText != null)
        {
            var allRunningEvents = GSExpEvent.GetSchedulablesForCurrentDate();

            if (allRunningEvents != null && allRunningEvents.Count > 0)
            {
                var minLevel = allRunningEvents.Min(x => x.schedule.minPlayerLevel);
                if (BlitzHelper.currentUser.GetLevel() >= minLevel)
                {
                    // Every event overwrites the banner state, so the last event in the list
                    // decides whether it shows. The banner also requires the start button to be
                    // enabled, which UpdateCount controls.
                    foreach (var expEvent in allRunningEvents)
                    {
                        if (m_StartGameButton.enabled && expEvent.CurrentlyRunningPeriod() != null)
                        {
                            m_FightButtonFXEvent.SetActive(true);
                            m_FightButtonEventText.gameObject.SetActive(true);
                            m_FightButtonEventText.text = LocUtil.Localize("TXT_UI_ExpEvent_SideQuestBanner", expEvent.BattleXP);
                        }
                        else
                        {
                            m_FightButtonFXEvent.SetActive(false);
                            m_FightButtonEventText.gameObject.SetActive(false);
                            m_FightButtonEventText.text = Str.EMPTY;
                        }
                    }
                }
            }
        }
    }

    public void ButtonFight()
    {
        if (fightPressed != null)
        {
            fightPressed();
        }
    }

    /// <summary>
    /// Any slot filled by a dice roll delays leaving the first time. A tooltip opens, a flag is
    /// saved and the method returns. Later presses unload those heroes, which also clears the
    /// server slot, before calling the back callback and deactivating the picker.
    /// </summary>
    public void ButtonBack()
    {
        for (int i = 0; i < m_SelectedUnits.Length; i++)
        {
            if (!m_IsPersistentSelection[i] && m_SelectedUnits[i] != INVALID_ID)
            {
                var clearedNoMoreKitsune = BlitzPlayerPrefs.GetString("DiceLeave", null);
                if (string.IsNullOrEmpty(clearedNoMoreKitsune))
                {
                    Tooltip.Get().OpenTooltip("ItemDiceLeaveTT");

                    BlitzPlayerPrefs.SetString("DiceLeave", "TRUE");
                    return;
                }

                int mapHeroPanelIndex = GetHeroPanelIndex(m_SelectedUnits[i]);
                UnLoadUnit(mapHeroPanelIndex, i, m_SelectedUnits[i]);
                m_XpMultiplier[i] = 0;
            }
        }
        if (backPressed != null)
        {
            backPressed();
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Linear search over the panels by unit ID. Returns -1 when no panel matches.
    /// </summary>
    private int GetHeroPanelIndex(int id)
    {
        for (int i = 0; i < m_HeroPanels.Count; i++)
        {
            if (m_HeroPanels[i].GetUnitID() == id)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Tapping a window's clear button empties that slot. Empty or rolling slots are ignored, as
    /// are slots the tutorial locks.
    /// </summary>
    public void ButtonClearSlot(int slotIndex)
    {
        if (tutorialFightLock || (tutorialLock && slotIndex != 0))
        {
            return;
        }

        if (m_SelectedUnits[slotIndex] == INVALID_ID || IsSlotRollingEventDie(slotIndex))
        {
            return;
        }

        int mapHeroPanelIndex = GetHeroPanelIndex(m_SelectedUnits[slotIndex]);

        if (mapHeroPanelIndex == -1)
        {
            Debug.LogError(string.Format("MapHeroPicker.ButtonClearSlot: Trying to clear slot filled by a unit with an ID({0}) which does not exist in the list of owned units.", m_SelectedUnits[slotIndex]));
            return;
        }

        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
        UnLoadUnit(mapHeroPanelIndex, slotIndex, m_SelectedUnits[slotIndex]);
    }

    /// <summary>
    /// Re-lays out the list after panels were shown or hidden, turns scrolling back on after a drag
    /// turned it off, and keeps the scroll position within 0 to 1.
    /// </summary>
    private void UpdateUnitScrollRect()
    {
        m_ScrollRect.content.GetComponent<UILayout>().ApplyLayout();
        m_ScrollRect.enabled = true;
        m_ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(m_ScrollRect.horizontalNormalizedPosition);
    }

    /// <summary>
    /// Draws one slot window in one of three looks: locked (fourth slot only), empty, or filled. A
    /// filled window shows the affinity color, rank stars, rounded power, the active pet, and
    /// either an XP event banner or a max-level tooltip. Every path except the locked one ends with
    /// the conditional tutorial check.
    /// </summary>
    void UpdateUnitWindowState(int selectionIndex)
    {
        // 4th slot is locked until account level
        if (selectionIndex == 3)
        {
            // Outside PvP, the fourth slot is locked while the player is below the unlock level.
            if (!m_IsPvp && BlitzHelper.currentUser.GetLevel() < GSLevelUnlock.ByFeature("fourth slot"))
            {
                m_MapHeroWindows.m_FourthWindowLockIcon.SetActive(true);
                m_MapHeroWindows.m_FourthWindowLockText.gameObject.SetActive(true);
                m_MapHeroWindows.m_FourthWindowLockText.text = ScriptLocalization.TXT_SCRIPTS_HeroPicker_UnlocksAt + "\n" + ScriptLocalization.TXT_UI_Generic_Level + " " + GSLevelUnlock.ByFeature("fourth slot");
                m_MapHeroWindows.m_Windows[selectionIndex].m_Background.material.color = Color.grey;
                m_MapHeroWindows.m_Windows[selectionIndex].m_Background.material.SetColor("_HighlightColor", Color.black);
                m_MapHeroWindows.m_Windows[selectionIndex].m_InfoWindow.SetActive(false);
                m_MapHeroWindows.m_Windows[selectionIndex].m_EmptyIcon.SetActive(false);
                m_MapHeroWindows.m_Windows[selectionIndex].m_PetContainer.SetActive(false);
                return;
            }

            m_MapHeroWindows.m_FourthWindowLockIcon.SetActive(false);
            m_MapHeroWindows.m_FourthWindowLockText.gameObject.SetActive(false);
        }

        if (m_SelectedUnits[selectionIndex] == INVALID_ID)
        {
            m_MapHeroWindows.m_Windows[selectionIndex].m_Background.material.color = m_EmptyWindowColor;
            m_MapHeroWindows.m_Windows[selectionIndex].m_Background.material.SetColor("_HighlightColor", Color.black);
            m_MapHeroWindows.m_Windows[selectionIndex].m_InfoWindow.SetActive(false);
            m_MapHeroWindows.m_Windows[selectionIndex].m_EmptyIcon.SetActive(true);
            m_MapHeroWindows.m_Windows[selectionIndex].m_PetContainer.SetActive(false);
            m_MapHeroWindows.m_Windows[selectionIndex].SetEventBanner(false, Str.EMPTY);
        }
        else
        {
            int selectedUnitID = m_SelectedUnits[selectionIndex];
            // The dictionary indexer throws if the slot holds a unit the player does not own.
            Character selectedCharacter = BlitzHelper.currentUser.units[selectedUnitID];
            m_MapHeroWindows.m_Windows[selectionIndex].m_Background.material.color = ColorConstants.GetAffinityColor(selectedCharacter.affinity);
            m_MapHeroWindows.m_Windows[selectionIndex].m_Background.material.SetColor("_HighlightColor", Color.white);
            m_MapHeroWindows.m_Windows[selectionIndex].m_InfoWindow.SetActive(true);
            m_MapHeroWindows.m_Windows[selectionIndex].m_EmptyIcon.SetActive(false);
            m_MapHeroWindows.m_Windows[selectionIndex].m_Rank.SetStars(selectedCharacter.rank);
            m_MapHeroWindows.m_Windows[selectionIndex].m_PowerText.text = Mathf.RoundToInt(selectedCharacter.displayPower).ToString();

            Pet activePet = selectedCharacter.activePet;
            if (activePet != null)
            {
                m_MapHeroWindows.m_Windows[selectionIndex].m_PetContainer.SetActive(true);
                m_MapHeroWindows.m_Windows[selectionIndex].m_PetImage.SetSprite(activePet.image, false);

                Button petButton = m_MapHeroWindows.m_Windows[selectionIndex].m_PetContainer.GetComponent<Button>();
                if (petButton != null)
                {
                    petButton.onClick.RemoveAllListeners();
                    // Old listeners are removed first, so the pet button only opens the info for
                    // the current unit.
                    petButton.onClick.AddListener(() => {
                        OnPetButtonClicked(selectedCharacter);
                    });
                }
            }
            else
            {
                m_MapHeroWindows.m_Windows[selectionIndex].m_PetContainer.SetActive(false);
            }

            var allRunningEvents = GSExpEvent.GetSchedulablesForCurrentDate();

            if (allRunningEvents != null && allRunningEvents.Count > 0)
            {
                var minLevel = allRunningEvents.Min(x => x.schedule.minPlayerLevel);
                if (BlitzHelper.currentUser.GetLevel() >= minLevel)
                {
                    // A hero below max level gets the banner, and a hero at max level opens the
                    // max-level tooltip once for each running event period.
                    if (selectedCharacter.maxLevel != selectedCharacter.level)
                    {
                        foreach (var expEvent in allRunningEvents)
                        {
                            var period = expEvent.CurrentlyRunningPeriod();
                            if (period != null)
                                m_MapHeroWindows.m_Windows[selectionIndex].SetEventBanner(true, LocUtil.Localize("TXT_UI_ExpEvent_SideQuestBanner", expEvent.BattleXP));
                        }
                    }
                    else
                    {
                        foreach (var expEvent in allRunningEvents)
                        {
                            var period = expEvent.CurrentlyRunningPeriod();
                            if (period != null)
                                Tooltip.Get().OpenTooltip("XPEvent_MaxLevelHero");
                        }
                    }
                }
            }
        }

        IntroTutorialManager.ForceConditionalTutorialCheck(IntroTutorialManager.ConditionalTutType.SLOT4UNLOCK);
    }

    /// <summary>
    /// A tap toggles a panel. A unit already in a slot is unloaded. Otherwise the first empty slot
    /// that is not rolling takes it: an item panel rolls a die there and a hero panel loads. When
    /// every slot is full or rolling, nothing happens.
    /// </summary>
    void ButtonUnitSelected(Character character, int unitIndex)
    {
        if (tutorialFightLock || (tutorialLock && unitIndex != 0))
        {
            return;
        }

        int unitID = m_HeroPanels[unitIndex].GetUnitID();
        for (int i = 0; i < m_SelectedUnits.Length && i < m_HeroObjects.Length; i++)
        {
            if (m_SelectedUnits[i] == unitID)
            {
                UnLoadUnit(unitIndex, i, unitID);
                Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
                UpdateUnitScrollRect();
                return;
            }
        }
        for (int i = 0; i < m_SelectedUnits.Length && i < m_HeroObjects.Length; i++)
        {
            if (m_SelectedUnits[i] == INVALID_ID && !IsSlotRollingEventDie(i))
            {
                if (m_HeroPanels[unitIndex].IsItem())
                {
                    // Grab the heroSlots with GSHeroes inside, for dice event logic
                    var currentHeroes = m_SelectedUnits.Where(x => x > 0).ToList();
                    HandleItemDrop(m_HeroPanels[unitIndex].GetItemID(), i, currentHeroes, unitIndex);
                }
                else
                {
                    LoadUnit(unitIndex, i, unitID);
                }
                Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
                Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_assign");
                UpdateUnitScrollRect();
                return;
            }
        }
    }

    /// <summary>
    /// Ends a drag at the window under the pointer. A window the tutorial forbids counts as no
    /// window. Dropping on a window replaces any unit in that slot. Dropping elsewhere or on a
    /// rolling slot puts the panel back in the list.
    /// </summary>
    void UnitDroppedEvent()
    {
        int selectedWindowIndex = Array.FindIndex(m_MapHeroWindows.m_Windows, x => x.m_Camera.pixelRect.Contains(Input.mousePosition));

        if (tutorialFightLock || (tutorialLock && selectedWindowIndex != 0))
        {
            selectedWindowIndex = -1;
        }

        if (selectedWindowIndex >= 0 && !IsSlotRollingEventDie(selectedWindowIndex))
        {
            m_XpMultiplier[selectedWindowIndex] = 0;

            // Grab the heroSlots with GSHeroes inside, for dice event logic
            var currentHeroes = m_SelectedUnits.Where(x => x > 0).ToList();

            if (m_SelectedUnits[selectedWindowIndex] != INVALID_ID) // Remove existing unit
            {
                // Once the "DiceEquipWarning" pref holds a value, dropping a hero over a
                // dice-rolled slot during an event also sends a server clear for that slot.
                var clearedAll = BlitzPlayerPrefs.GetString("DiceEquipWarning", null);
                if (!string.IsNullOrEmpty(clearedAll))
                {
                    if (!m_IsPersistentSelection[selectedWindowIndex] && !m_HeroPanels[m_DraggingUnitIndex].IsItem() && DiceEvent.currentEvent != null)
                        ServerManager.Instance.SendMSG_eventClearRolledHeroSlot(selectedWindowIndex, delegate (ServerObj_Response resp) { });
                }

                int mapHeroPanelIndex = GetHeroPanelIndex(m_SelectedUnits[selectedWindowIndex]);
                if (mapHeroPanelIndex == -1)
                {
                    Debug.LogError(string.Format("MapHeroPicker.UnitDroppedEvent: Cannot find index of map hero panel with id {0}.", m_SelectedUnits[selectedWindowIndex]));
                    return;
                }

                // The last argument skips the server clear when a die is dropped, since the roll
                // request that follows fills the slot.
                UnLoadUnit(mapHeroPanelIndex, selectedWindowIndex, m_SelectedUnits[selectedWindowIndex], !m_HeroPanels[m_DraggingUnitIndex].IsItem());
            }

            if (m_HeroPanels[m_DraggingUnitIndex].IsItem())
            {
                HandleItemDrop(m_HeroPanels[m_DraggingUnitIndex].GetItemID(), selectedWindowIndex, currentHeroes, m_DraggingUnitIndex);
            }
            else
            {
                LoadUnit(m_DraggingUnitIndex, selectedWindowIndex, m_HeroPanels[m_DraggingUnitIndex].GetUnitID());
            }
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_assign");
        }
        else
        {
            // A cancelled drop unselects the panel and shows it again in the list.
            m_HeroPanels[m_DraggingUnitIndex].SetSelected(false);
            m_HeroPanels[m_DraggingUnitIndex].gameObject.SetActive(true);
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
        }

        ZoopAnimation.StartZoop(m_DraggableUnitTile.gameObject, false);
        // Resetting this ends the tile tracking in Update. The list is then laid out again, which
        // also turns scrolling back on.
        m_DraggingUnitIndex = -1;
        UpdateUnitScrollRect();
    }

    /// <summary>
    /// Starts dragging a panel. An item panel with no items left cannot be dragged. A hero panel
    /// hides while dragged, but an item panel stays visible. Scrolling is turned off so the drag
    /// does not move the list.
    /// </summary>
    void UnitDragStartEvent(Character character, int unitIndex)
    {
        if (m_HeroPanels[unitIndex].IsItem() && m_HeroPanels[unitIndex].GetItemCount() <= 0)
            return;

        m_HeroPanels[unitIndex].SetSelected(true);
        if (!m_HeroPanels[unitIndex].IsItem())
            m_HeroPanels[unitIndex].gameObject.SetActive(false);
        m_ScrollRect.enabled = false;
        if (character != null)
        {
            m_DraggableUnitTile.InitializeStaticCharacter(character);
        }
        else if (m_HeroPanels[unitIndex].IsItem())
        {
            m_DraggableUnitTile.InitializeItemPortrait(m_HeroPanels[unitIndex].GetItemID());
        }

        ZoopAnimation.StartZoop(m_DraggableUnitTile.gameObject, true);
        m_DraggingUnitIndex = unitIndex;
        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_pickup");

        // Running Update once here moves the tile to the pointer in the same frame the drag
        // starts.
        Update();
    }

    /// <summary>
    /// A long press on a hero panel opens hero info, except during the intro tutorial.
    /// </summary>
    void UnitHoldEvent(Character character, int unitIndex)
    {
        if (character != null && !IntroTutorialManager.isTutorial)
        {
            VillageManager.Instance.OpenMenu<Menu_HeroInfo>(VillageManager.MenuType.Menu_HeroInfo, delegate (Menu_HeroInfo menu)
            {
                menu.Setup(character);
            });
        }
    }

    /// <summary>
    /// Empties a slot. It clears the loading flag and key, which makes any pending load callback
    /// discard its model. It then unloads the class, restores the panel, destroys the model and
    /// hides that slot's friendship icon before redrawing the window and the count. Unless
    /// shouldClear is false, it also sends a server clear for the slot and ignores the reply.
    /// </summary>
    void UnLoadUnit(int unitIndex, int selectionIndex, int unitId, bool shouldClear = true)
    {

        if (shouldClear)
        {
            ServerManager.Instance.SendMSG_eventClearRolledHeroSlot(selectionIndex, delegate (ServerObj_Response resp) { });
        }

        m_WindowsLoading[selectionIndex] = false;
        m_LoadingKeys[selectionIndex] = INVALID_ID;
        m_SelectedUnits[selectionIndex] = INVALID_ID;
        Character unit;
        BlitzHelper.currentUser.units.TryGetValue(unitId, out unit);
        MenuModelLoader.Unload3DModel(m_LoadedUnits[selectionIndex]);
        m_LoadedUnits[selectionIndex] = 0;
        m_HeroPanels[unitIndex].SetSelected(false);
        m_HeroPanels[unitIndex].gameObject.SetActive(true);

        if (m_HeroObjects[selectionIndex] != null)
        {
            Destroy(m_HeroObjects[selectionIndex]);
        }
        m_FriendIcons[selectionIndex].gameObject.SetActive(false);

        UpdateUnitWindowState(selectionIndex);
        UpdateCount();
    }

    /// <summary>
    /// Fills a slot and starts its model load. A locked fourth slot returns the panel to the list
    /// and leaves the slot untouched. An ID the player does not own is unloaded again at once.
    /// </summary>
    void LoadUnit(int unitIndex, int selectionIndex, int unitId, bool isPersistent = true)
    {
        if (selectionIndex == 3 && !m_IsPvp && (BlitzHelper.currentUser.GetLevel() < GSLevelUnlock.ByFeature("fourth slot")))
        {
            m_HeroPanels[unitIndex].SetSelected(false);
            m_HeroPanels[unitIndex].gameObject.SetActive(true);
            return;
        }

        // Each call takes a fresh key. If a slot starts loads with keys 5 and then 6 before the
        // first finishes, the callback for 5 sees 6 stored and destroys its model.
        int loadingKey = m_NextLoadingKey++;
        m_LoadingKeys[selectionIndex] = loadingKey;
        m_SelectedUnits[selectionIndex] = unitId;
        m_IsPersistentSelection[selectionIndex] = isPersistent;
        m_HeroPanels[unitIndex].SetSelected(true);
        if (!m_HeroPanels[unitIndex].IsItem())
            m_HeroPanels[unitIndex].gameObject.SetActive(false);
        int classId = -1;
        if (BlitzHelper.currentUser.units.ContainsKey(unitId))
        {
            classId = BlitzHelper.currentUser.units[unitId].classID;
        }
        else
        {
            UnLoadUnit(unitIndex, selectionIndex, unitId, true);
            return;
        }

        // While a die is rolling, EndRandomHeroAnimation redraws the window later, so the new hero
        // is not revealed early.
        if (!IsSlotRollingEventDie(selectionIndex))
            UpdateUnitWindowState(selectionIndex);
        UpdateCount();
        if (m_HeroObjects != null)
            Destroy(m_HeroObjects[selectionIndex]);

        // Marks the slot as loading and stamps the start time, and Update shows the spinner from
        // these.
        m_WindowsLoading[selectionIndex] = true;
        m_LoadStartTimes[selectionIndex] = Time.realtimeSinceStartup;
        MenuModelLoader.Unload3DModel(m_LoadedUnits[selectionIndex]);
        m_LoadedUnits[selectionIndex] = classId;
        // The model is created under the slot's hero anchor and turned 150 degrees about Y. The
        // callback may run after this method returns.
        MenuModelLoader.Load3DModel(classId,
                                    m_MapHeroWindows.m_Windows[selectionIndex].m_HeroAnchor,
                                    Vector3.zero,
                                    Quaternion.Euler(0, 150, 0),
                                    2f,
                                    GetComponentInParent<Canvas>().worldCamera,
                                    gameObject,
                                    delegate (GameObject go)
                                    {
                                        // This load is no longer necessary. It arrived late.
                                        if (m_LoadingKeys[selectionIndex] != loadingKey)
                                        {
                                            Destroy(go);
                                            return;
                                        }
                                        // The loading flag is cleared even when no model came
                                        // back, so the spinner can hide.
                                        m_WindowsLoading[selectionIndex] = false;

                                        if (go == null)
                                        {
                                            return;
                                        }

                                        // The model stays hidden during a dice roll until
                                        // EndRandomHeroAnimation shows it.
                                        if (IsSlotRollingEventDie(selectionIndex))
                                            go.SetActive(false);
                                        m_HeroObjects[selectionIndex] = go;
                                        m_HeroObjects[selectionIndex].name = "unit3dmodel";

                                        // Gives the model a BattleCharacter that has only hp,
                                        // classID and the hero-team flag set.
                                        BattleCharacter battleCharacter = m_HeroObjects[selectionIndex].AddComponent<BattleCharacter>();
                                        battleCharacter.character = new Character();
                                        battleCharacter.character.hp = 1;
                                        battleCharacter.character.classID = classId;
                                        battleCharacter.isHeroTeam = true;

                                        BattleChar battleChar = battleCharacter.GetComponentInChildren<BattleChar>();
                                        // The model is lowered by its combined height, with a
                                        // floor of 5.5. A lower height of 2 plus an upper height
                                        // of 2.5 gives 4.5, which is raised to 5.5. With a menu
                                        // offset of 1, the local y becomes -4.5.
                                        float diff = Mathf.Max(5.5f, (battleChar.fixedLowerHeight + battleChar.fixedUpperHeight));
                                        go.transform.localPosition = Vector3.up * (battleChar.verticalMenuOffset - diff);
                                        go.transform.localRotation *= Quaternion.Euler(battleChar.menuRotationOffset);

                                        // Shows the friendship icons for one second. See Update.
                                        m_FriendIconTimer = 1;
                                        // For each other filled slot that has a model, the icon is
                                        // placed above that model by its collider height and 2
                                        // units back along -Z. It shows the friendship level
                                        // between that unit's class and the newly loaded class.
                                        for (int i = 0; i < m_SelectedUnits.Length && i < m_HeroObjects.Length; i++)
                                        {
                                            m_FriendIcons[i].gameObject.SetActive(false);
                                            if (m_SelectedUnits[i] != INVALID_ID && m_SelectedUnits[i] != m_SelectedUnits[selectionIndex])
                                            {
                                                if (m_HeroObjects[i] != null)
                                                {
                                                    Collider collider = m_HeroObjects[i].GetComponentInChildren<Collider>();
                                                    if (collider != null)
                                                    {
                                                        m_FriendIcons[i].transform.position = m_HeroObjects[i].transform.position + collider.bounds.size.y * Vector3.up + -2f * Vector3.forward;
                                                    }
                                                    m_FriendIcons[i].GetComponentInChildren<Text>(true).text = BlitzHelper.currentUser.GetFriendshipLevel(BlitzHelper.currentUser.units[m_SelectedUnits[i]].classID, BlitzHelper.currentUser.units[m_SelectedUnits[selectionIndex]].classID).ToString();
                                                    m_FriendIcons[i].gameObject.SetActive(true);
                                                }
                                            }
                                        }
                                    },
                                    true);
    }

    /// <summary>
    /// True while the window is playing a dice roll animation. StartRandomHeroAnimation sets it and
    /// EndRandomHeroAnimation clears it.
    /// </summary>
    private bool IsSlotRollingEventDie(int slot)
    {
        return m_MapHeroWindows.m_Windows[slot].m_RollingDie;
    }

    /// <summary>
    /// Counts the panels that can be roll targets. Update and InitHeroes lock the dice panels when
    /// it is zero.
    /// </summary>
    public int CountValidHeroes()
    {
        var count = 0;
        foreach (MapHeroPanel panel in m_HeroPanels)
        {
            if (panel.IsValidRandomSelection())
                count++;
        }
        return count;
    }

    /// <summary>
    /// Gathers the IDs of units below max rank. It returns 0 when there are none, and otherwise
    /// Random.Range(0, Count - 1), whose int form excludes the upper bound, so three units give 0
    /// or 1.
    /// </summary>
    private int GetRandomLevelableUnit()
    {
        List<int> unitIDs = new List<int>();
        foreach (int id in BlitzHelper.currentUser.units.Keys)
        {
            Character unit = BlitzHelper.currentUser.units[id];
            if (!unit.isMaxRank)
                unitIDs.Add(id);
        }
        if (unitIDs.Count == 0)
            return 0;

        var randomHeroPanelIndex = UnityEngine.Random.Range(0, unitIDs.Count - 1);
        return randomHeroPanelIndex;
    }

    /// <summary>
    /// Uses a die on a slot. The drop is refused for a locked fourth slot, an empty item stack, a
    /// pending roll or a slot already rolling. Otherwise an item is taken from the panel before the
    /// request goes out, so the stack cannot be used twice. With no dice event active, the
    /// animation still starts, and Update ends it after the minimum duration because no response is
    /// pending.
    /// </summary>
    private void HandleItemDrop(int dieID, int slot, List<int> currentHeroes, int selectedUnitIndex)
    {
        // Fourth unlock check
        if (slot == 3 && !m_IsPvp && (BlitzHelper.currentUser.GetLevel() < GSLevelUnlock.ByFeature("fourth slot")))
        {
            return;
        }

        if (m_HeroPanels[selectedUnitIndex].GetItemCount() <= 0)
        {
            return;
        }

        // For now, don't allow the user to spam the dice on multiple heroes before the reponse comes
        if (m_DiceRollResponsePending || IsSlotRollingEventDie(slot))
            return;

        // Prevent user from using the rolled die before the server response.
        m_HeroPanels[selectedUnitIndex].ConsumeItem();

        // Begin animation
        StartRandomHeroAnimation(dieID, slot);

        if (DiceEvent.currentEvent != null)
        {
            m_DiceRollResponsePending = true;
            ServerManager.Instance.SendMSG_eventRollHeroDie(dieID, slot, currentHeroes.ToArray(), delegate (ServerObj_Response resp)
            {
                // The flag is cleared before anything else, so Update can end the animation
                // however the response turns out.
                m_DiceRollResponsePending = false;

                if (resp != null && resp.success)
                {
                    // Throws if the die's item ID was not among the event items cached in
                    // SetUpPve.
                    var diceItem = GSStaticData<GSDiceEventItem>.ByID(m_DiceStringIDs[dieID]);

                    if (diceItem != null)
                        m_XpMultiplier[slot] = (int)diceItem.xpMultiplier;

                    Singleton<AnalyticsManager>.Instance.DieHeroRolled(resp, diceItem);

                    int unitId = resp.unitID;
                    // The rolled unit is loaded as non-persistent, so it is not remembered and
                    // cannot be dragged out. If no panel has that unit, nothing loads and the slot
                    // ends up empty when the animation ends.
                    for (int i = 0; i < m_HeroPanels.Count; i++)
                    {
                        if (m_HeroPanels[i].GetUnitID() == unitId)
                        {
                            LoadUnit(i, slot, unitId, false);
                            break;
                        }
                    }

                }
                else
                {
                    EndRandomHeroAnimation(slot);
                }
            });
        }
    }

    /// <summary>
    /// Collects the panels that can be roll targets. When there are none, the slot is not marked as
    /// rolling, so no animation plays.
    /// </summary>
    private void StartRandomHeroAnimation(int dieID, int slot)
    {
        m_FlipList = new List<int>();
        for (int i = 0; i < m_HeroPanels.Count; i++)
        {
            if (m_HeroPanels[i].IsValidRandomSelection())
            {
                m_FlipList.Add(i);
            }
        }

        if (m_FlipList.Count > 0)
        {
            m_MapHeroWindows.m_Windows[slot].m_RollingDie = true;
            m_MapHeroWindows.m_Windows[slot].m_FlipTimer = 0;
            m_MapHeroWindows.m_Windows[slot].m_FlipIndex = 0;
            var diceItem = GSStaticData<GSDiceEventItem>.ByID(m_DiceStringIDs[dieID]);
        }
    }

    /// <summary>
    /// Reveals a model hidden during the roll, redraws the window that LoadUnit skipped, and clears
    /// the rolling flag.
    /// </summary>
    private void EndRandomHeroAnimation(int slot)
    {
        if (m_HeroObjects[slot] != null)
        {
            m_HeroObjects[slot].SetActive(true);
        }

        UpdateUnitWindowState(slot);
        m_MapHeroWindows.m_Windows[slot].m_RollingDie = false;
    }

    /// <summary>
    /// True when any slot's last fill came from a dice roll.
    /// </summary>
    public bool AreAnySelectionsTemporary()
    {
        for (int i = 0; i < m_IsPersistentSelection.Length; i++)
        {
            if (!m_IsPersistentSelection[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sums the displayPower of the filled slots and counts them. Two heroes at 150.4 and 249.8
    /// give 400.2, shown as "400", and a count text of "2/4" followed by the heroes label. Reaching
    /// MAX_UNITS disables every panel, and fewer than MIN_UNITS disables and desaturates the start
    /// button. The event banner is then re-checked against the new button state.
    /// </summary>
    public void UpdateCount()
    {
        float totalPower = 0;
        m_SelectedUnitCount = 0;
        foreach (int unitID in m_SelectedUnits)
        {
            if (unitID != INVALID_ID)
            {
                totalPower += BlitzHelper.currentUser.units[unitID].displayPower;
                ++m_SelectedUnitCount;
            }
        }

        m_TeamPowerText.text = Mathf.RoundToInt(totalPower).ToString();
        m_UnitCountText.text = m_SelectedUnitCount + "/" + MAX_UNITS + " " + ScriptLocalization.TXT_UI_Village_Heroes.ToUpper();
        m_ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(m_ScrollRect.horizontalNormalizedPosition);

        foreach (MapHeroPanel unitPanel in m_HeroPanels)
        {
            unitPanel.SetDisabled(m_SelectedUnitCount >= MAX_UNITS);
        }

        bool startActive = m_SelectedUnitCount >= MIN_UNITS;
        m_StartGameButton.enabled = startActive;
        UIDesaturater.SetDesaturated(m_StartGameButton.gameObject, !startActive);

        TryEventFX();
    }

    /// <summary>
    /// Builds the hero panels once per clear. It uses the draft list in draft mode; otherwise it
    /// uses owned units sorted by descending power and optionally filtered. Heroes away on active
    /// side quests are marked, dice panels are added for plain PvE during an event, and remembered
    /// slots are restored.
    /// </summary>
    private void InitHeroes(string useOnlyProperty = null)
    {
        if (m_Init)
        {
            return;
        }

        ClearHeroPanels();
        m_Init = true;

        var userSideQuests = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();
        // A side quest counts as active when it is not complete and its end timestamp is still in
        // the future. Its unit IDs mark heroes as away.
        var heroesInSideQuests = userSideQuests != null ? userSideQuests.SelectMany(x =>
                                                                                    x != null && x.units != null && x.complete == 0 && (x.endTS - DBTimeHelper.GetCurrentDBTimestamp()) > 0
                                                                                        ? x.units
                                                                                        : new int[0]).ToList() : new List<int>();

        List<Character> displayCharacters = null;

        if (m_DraftCount > 0)
        {
            displayCharacters = Singleton<DraftDungeonManager>.Instance.GetDraftList();
        }

        else
        {
            IEnumerable<Character> filteredCharacters = BlitzHelper.currentUser.units.Values.OrderByDescending(x => x.displayPower);

            if (useOnlyProperty != null)
            {
                var lowered = useOnlyProperty.ToLower();
                // The affinity is lowered before comparing, the race is compared as stored, and
                // the rarity is matched through the number for the lowered name.
                filteredCharacters = filteredCharacters
                                        .Where(x => x.affinity.ToLower() == lowered
                                                    || x.race == lowered
                                                    || x.rarity == GSCharacter.rarityNumberForName(lowered));
            }

            displayCharacters = filteredCharacters.ToList();

        }

        m_HeroPanels = new List<MapHeroPanel>(displayCharacters.Count);
        int draftedSoFar = 0;

        for (int i = 0; i < displayCharacters.Count; i++)
        {
            Character unit = displayCharacters[i];

            MapHeroPanel newUnitPanel = Instantiate(m_UnitPanelPrefab);
            // Each panel's index is its position in m_HeroPanels, and the select, drag and hold
            // callbacks use it as unitIndex.
            newUnitPanel.AdvancedSetUp(m_HeroPanels.Count, unit, ButtonUnitSelected, UnitDragStartEvent, UnitHoldEvent);

            var valueFound = heroesInSideQuests.FindIndex(x => x == unit.unitID);
            if (valueFound > -1)
            {
                Debug.Log("Away in quest!!!");
                var hero = heroesInSideQuests[valueFound];
                Debug.Log("Found hero ? " + hero == null ? "it's null" : "we found it");
                // find the side quest that the hero is in
                var heroSideQuest = userSideQuests.FirstOrDefault(x => x != null && x.units != null && x.units.Contains(hero));

                if (heroSideQuest != null)
                {
                    Debug.Log("Got heroSideQuest");
                    newUnitPanel.AwayOnQuest(heroSideQuest);
                }
                else
                {
                    Debug.Log("Couldn't find userSideQuest where the hero is WTF");
                }
            }
            else
            {
                // Counts the heroes that are not away. In draft mode the loop stops once this
                // reaches m_DraftCount, so a draft of 3 with the second hero away creates 4
                // panels.
                ++draftedSoFar;
            }

            // Marks the panel selected when its unit already sits in a slot.
            foreach (int unitID in m_SelectedUnits)
            {
                if (unitID == unit.unitID)
                {
                    newUnitPanel.SetSelected(true);
                    break;
                }
            }

            m_HeroPanels.Add(newUnitPanel);
            newUnitPanel.GetComponent<RectTransform>().SetParent(m_ScrollRect.content, false);

            if (m_DraftCount > 0 && draftedSoFar >= m_DraftCount)
            {
                break;
            }
        }

        var validHeroCount = CountValidHeroes();

        if (DiceEvent.currentEvent != null && !m_IsEvent && !m_IsPvp && m_DraftCount <= 0)
        {
            // Create and add the white dice to the first spot
            var whiteDice = Instantiate(m_UnitPanelPrefab);
            // The dice panels are added at the end of m_HeroPanels but are moved to the visual
            // front. Gold goes to sibling 0 first and white after it, so white ends leftmost with
            // gold beside it. The list order and the display order therefore differ.
            whiteDice.SetupAsItem(m_HeroPanels.Count, WHITE_DICE_ID, m_DiceStringIDs[WHITE_DICE_ID], m_WhiteDice, this, ButtonUnitSelected, UnitDragStartEvent);
            m_HeroPanels.Add(whiteDice);
            whiteDice.GetComponent<RectTransform>().SetParent(m_ScrollRect.content, false);

            // Create and add the gold dice to the first spot
            var goldDice = Instantiate(m_UnitPanelPrefab);
            goldDice.SetupAsItem(m_HeroPanels.Count, GOLD_DICE_ID, m_DiceStringIDs[GOLD_DICE_ID], m_GoldDice, this, ButtonUnitSelected, UnitDragStartEvent);
            m_HeroPanels.Add(goldDice);
            goldDice.GetComponent<RectTransform>().SetParent(m_ScrollRect.content, false);

            // Arrange the dice at the front of the line (left)
            goldDice.transform.SetSiblingIndex(0);
            whiteDice.transform.SetSiblingIndex(0);
        }

        // Lock the gold and white dice if there's no heroes to roll
        if (DiceEvent.currentEvent != null && validHeroCount <= 0)
        {
            for (var i = 0; i < 2; i++)
            {
                if (m_HeroPanels[i].IsItem())
                {
                    m_HeroPanels[i].DisableItem();
                }
            }
        }

        // Restores each slot's remembered unit. Empty entries, heroes away on quests and units
        // without a panel (for example, filtered out) are skipped.
        for (int i = 0; i < m_SelectedUnits.Length; i++)
        {
            int unitID = PlayerPrefs.GetInt(string.Format(REMEMBER_SELECTED_UNIT_KEY, i), INVALID_ID);
            if (unitID == INVALID_ID || heroesInSideQuests.Contains(unitID))
            {
                Debug.Log("InitHeroes()::heroesInSideQuests.Contains(rememberedUnitID) = " + unitID + " continue");
                continue;
            }
            Debug.Log("InitHeroes()::rememberedUnitID = " + unitID);
            int index = GetHeroPanelIndex(unitID);
            Debug.Log("unitIndex array.FindIndex = " + index);
            if (index < 0)
            {
                Debug.Log("unitIndex < 0 so continue");
                continue;
            }

            Debug.Log("LoadUnit(" + index + ", " + i + ", " + unitID + ")");
            LoadUnit(index, i, unitID);
        }

        UpdateCount();
        // Starts the list scrolled fully to the left.
        m_ScrollRect.horizontalNormalizedPosition = 0;
    }

    /// <summary>
    /// Resets m_Init first, so the next InitHeroes rebuilds even when there is no list to destroy.
    /// </summary>
    private void ClearHeroPanels()
    {
        m_Init = false;

        if (m_HeroPanels == null)
        {
            return;
        }

        foreach (MapHeroPanel panel in m_HeroPanels)
        {
            if (panel != null)
            {
                Destroy(panel.gameObject);
            }
        }
        m_HeroPanels.Clear();
    }

    /// <summary>
    /// Dragging out of a filled window empties that slot and starts dragging the same panel, so the
    /// hero can be moved to another slot or dropped outside to stay removed. Dice-rolled and
    /// rolling slots cannot be dragged.
    /// </summary>
    private void OnWindowDrag(int slotIndex)
    {
        if (tutorialFightLock || (tutorialLock && slotIndex != 0))
        {
            return;
        }

        if (m_SelectedUnits[slotIndex] == INVALID_ID || IsSlotRollingEventDie(slotIndex) || !m_IsPersistentSelection[slotIndex])
        {
            return;
        }

        int mapHeroPanelIndex = GetHeroPanelIndex(m_SelectedUnits[slotIndex]);

        if (mapHeroPanelIndex == -1)
        {
            Debug.LogError(string.Format("MapHeroPicker.OnWindowDrag: Trying to clear slot filled by a unit with an ID({0}) which does not exist in the list of owned units.", m_SelectedUnits[slotIndex]));
            return;
        }

        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_pickup");

        int unitID = m_SelectedUnits[slotIndex];
        UnLoadUnit(mapHeroPanelIndex, slotIndex, unitID);

        Character unit = BlitzHelper.currentUser.units[unitID];

        UnitDragStartEvent(unit, mapHeroPanelIndex);
    }

    /// <summary>
    /// A long press on a filled window opens hero info. The touch is cleared so the press does not
    /// also turn into a drag.
    /// </summary>
    private void OnWindowHold(int slotIndex)
    {
        if (m_SelectedUnits[slotIndex] == INVALID_ID || IsSlotRollingEventDie(slotIndex))
        {
            return;
        }

        int mapHeroPanelIndex = GetHeroPanelIndex(m_SelectedUnits[slotIndex]);

        if (mapHeroPanelIndex == -1)
        {
            return;
        }

        int unitID = m_SelectedUnits[slotIndex];

        Character unit = BlitzHelper.currentUser.units[unitID];
        if (unit != null)
        {
            m_InTouch = false;

            VillageManager.Instance.OpenMenu<Menu_HeroInfo>(VillageManager.MenuType.Menu_HeroInfo, delegate (Menu_HeroInfo menu)
            {
                menu.Setup(unit);
            });
        }
    }

    /// <summary>
    /// When a pet is activated, the first slot holding the pet's unit shows the pet's image.
    /// </summary>
    void OnPetActivated(Pet pet, string source)
    {
        if (pet != null)
        {
            for (int i = 0; i < m_SelectedUnits.Length; i++)
            {
                if (m_SelectedUnits[i] == pet.unitID)
                {
                    m_MapHeroWindows.m_Windows[i].m_PetContainer.SetActive(true);
                    m_MapHeroWindows.m_Windows[i].m_PetImage.SetSprite(pet.image, false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The pet button on a slot opens the hero info for that slot's character.
    /// </summary>
    void OnPetButtonClicked(Character character)
    {
        if (character != null)
        {
            VillageManager.Instance.OpenMenu<Menu_HeroInfo>(VillageManager.MenuType.Menu_HeroInfo, delegate (Menu_HeroInfo menu)
            {
                menu.Setup(character);
            });
        }
    }

    /// <summary>
    /// Sets the top bar flags for this screen and hides the left and bottom bars.
    /// </summary>
    public override void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
            VillageManager.Instance.SetTopVisible(false, true, true, true, true, true, true);
            VillageManager.Instance.SetLeftVisible(false);
            VillageManager.Instance.SetBottomVisible(false);
        }
    }

    /// <summary>
    /// Background color of an empty slot window.
    /// </summary>
    public Color m_EmptyWindowColor = Color.black;

    /// <summary>
    /// Item IDs of the two dice. They are keys into the player's items and into m_DiceStringIDs.
    /// </summary>
    public static readonly int WHITE_DICE_ID = 501;
    public static readonly int GOLD_DICE_ID = 502;
    /// <summary>
    /// Dice item ID to string ID, filled from the event items in SetUpPve. Used to look up dice
    /// data.
    /// </summary>
    private Dictionary<int, string> m_DiceStringIDs = new Dictionary<int, string>();
    /// <summary>
    /// Dice counts read in SetUpPve and given to the dice panels InitHeroes creates.
    /// </summary>
    private int m_WhiteDice;
    private int m_GoldDice;
    /// <summary>
    /// True while a roll request waits for the server. It blocks new rolls and holds off the end of
    /// the animation in Update.
    /// </summary>
    private bool m_DiceRollResponsePending;

    /// <summary>
    /// Maps a lowercase affinity to its marker index in m_OpponentProperties.
    /// </summary>
    private static readonly Dictionary<string, int> PROPERTY_INDICES = new Dictionary<string, int>
    {
        { "gaea", 0 },
        { "mirror", 1 },
        { "elemental", 2 },
        { "wyld", 3 },
        { "dark", 4 }
    };

    private static readonly int MAX_LOADED_UNITS = 4;
}
