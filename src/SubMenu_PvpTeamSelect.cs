/*
 * Runs the team-selection screen for a PVP or tournament match. Initialize caches the opponent
 * through SetOpponent, builds one roster panel per owned unit in InitHeroes, and restores the last
 * saved slot choices from PlayerPrefs; OnDisable writes those choices back. Each frame, Update
 * turns a press on a filled slot into a drag that empties the slot and lifts the unit into a
 * floating tile, which UnitDroppedEvent drops into the slot under the pointer. m_SelectedUnits is
 * the shared team state: LoadUnit and ButtonClearSlot change it, and both then call
 * UpdateSelectedHeroes to resync highlights, the power total and the fight button. StartBattle
 * sends a PVP or tournament start request, and the battle begins in the server callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.UI;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Logic for the PVP team selection UI subview.
/// </summary>
public class SubMenu_PvpTeamSelect : MonoBehaviour, IGameMenu
{
    private static readonly int MAX_LOADED_UNITS = 4;

    public Text m_PlayerName;
    public Text m_PlayerGuild;
    public SpriteSwapper m_PlayerGuildFlag;
    public GameObject m_PlayerNoGuildIcon;
    public Text m_PlayerTrophyCount;
    public Text m_PlayerPowerTotal;
    public Text m_NewEnemyCost;
    public Button m_NewEnemyButton;
    public GameObject m_NewEnemyButtonFrame;
    [SerializeField] GameObject m_FightButtonEventFX;

    public Text m_OpponentName;
    public Text m_OpponentGuildName;
    public SpriteSwapper m_OpponentGuildFlag;
    public GameObject m_OpponentNoGuildIcon;
    public Text m_OpponentTrophyCount;
    public Text m_OpponentPowerTotal;
    public GameObject m_InYourBrawl;
    public Image m_LeftEdgeGradient;
    public Image m_RightEdgeGradient;
    public Button m_StartGameButton;
    [SerializeField] RectTransform m_PlayerAvatarContainer;
    [SerializeField] RectTransform m_OpponentAvatarContainer;
    
    public SimpleCharacterPortrait m_DraggableUnitTile;
    public MapHeroPanel m_UnitPanelPrefab;
    public MapHeroPanel[] m_SelectedPanels;
    public MapHeroPanel[] m_EnemyPanels;
    public ScrollRect m_ScrollRect;
    
    public Button m_InfoButton;
    public ZoopAnimation m_PropertyTooltipZoop;
    public Text m_DefendersBonusText;
    public SpriteSwapper m_PlayerTrophies;
    public TooltipButton m_PlayerTrophiesTooltip;
    public SpriteSwapper m_OpponentTrophies;
    public TooltipButton m_OpponentTrophiesTooltip;

    //These control the state of dragging
    private int m_TouchedWindowIndex;
    /// <summary>
    /// Set by a press inside a slot panel and cleared on release; while it is set, Update watches
    /// for enough movement to turn the press into a drag.
    /// </summary>
    private bool m_InTouch;
    /// <summary>
    /// Copied to every slot panel each frame, so the panels know whether a unit tile is being
    /// carried.
    /// </summary>
    private bool m_Dragging;
    
    /// <summary>
    /// Marks "no unit being dragged" and empty slots saved in PlayerPrefs; UpdateEnemies also skips
    /// opponent units with this class ID.
    /// </summary>
    public static readonly int INVALID_ID = -1;
    /// <summary>
    /// UpdateSelectedHeroes keeps the fight button greyed out until at least this many slots are
    /// filled.
    /// </summary>
    public static readonly int MIN_UNITS = 1;
    /// <summary>
    /// Once this many slots are filled, UpdateSelectedHeroes disables every roster panel.
    /// </summary>
    public static readonly int MAX_UNITS = 4;
    /// <summary>
    /// Sets the length of m_SelectedUnits. Loops index m_SelectedPanels with the same index, so
    /// that array needs at least this many entries.
    /// </summary>
    public static readonly int MAX_SELECTABLE_UNITS = 4;

    /// <summary>
    /// Formatted with the slot index, so slot 2 reads "PvpSelectUnitIDInSlot2"; tournament choices
    /// use the second key, so the two modes keep separate saved teams.
    /// </summary>
    public static readonly string REMEMBER_SELECTED_UNIT_KEY = "PvpSelectUnitIDInSlot{0}";
    public static readonly string REMEMBER_TOURNAMENT_UNIT_KEY = "TournamentUnitIDInSlot{0}";

    /// <summary>
    /// Roster panels, keyed by the unitID of the character each panel shows; in tournament mode
    /// that character is the translated copy built in InitHeroes, not the owned unit.
    /// </summary>
    private Dictionary<int, MapHeroPanel> m_HeroPanels = new Dictionary<int, MapHeroPanel>();

    /// <summary>
    /// One entry per slot, null when the slot is empty. In tournament mode the entries are
    /// translated copies, which is why OnDisable and StartTournament map them back to owned units
    /// by classID.
    /// </summary>
    private Character[] m_SelectedUnits = new Character[MAX_SELECTABLE_UNITS];
    private Vector3 m_InitialTouchPosition = Vector3.zero;
    /// <summary>
    /// unitID of the unit carried in m_DraggableUnitTile, used as the key into m_HeroPanels;
    /// INVALID_ID while nothing is dragged.
    /// </summary>
    private int m_DraggingUnitID = INVALID_ID;

    /// <summary>
    /// Every method reads element 0 as the current opponent; SetOpponent also hands the whole array
    /// to BattleInitData.
    /// </summary>
    private ServerObjects.pvpOppData[] m_CachedOppData;
    private List<Character> m_EnemyUnits = new List<Character>();
    private bool m_MatchStarted;
    /// <summary>
    /// Coin cost of the next opponent refresh, taken from the server's refresh count in
    /// UpdateNewOppCost.
    /// </summary>
    private int m_RefreshCost;
    /// <summary>
    /// Applied to each enemy unit in StartBattle. Initialize shows it as a percentage, so 1.25
    /// displays as "25%".
    /// </summary>
    private float m_DefendersBonus = 1.0f;

    /// <summary>
    /// Null in a regular PVP match; set by Initialize for a tournament match, where it caps hero
    /// rank, experience and level.
    /// </summary>
    private GSTournamentEvent m_Tournament;

    void Awake()
    {
        // The property tooltip starts hidden and is shown only through this button.
        m_InfoButton.onClick.AddListener(OnInfoButtonClicked);
        m_PropertyTooltipZoop.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable, so pet events refresh slot panels only while
        // the screen is active.
        PetManager.OnPetActivated += OnPetActivated;
    }

    void OnDisable()
    {
        PetManager.OnPetActivated -= OnPetActivated;

        // Saves each slot's unit ID, or INVALID_ID if the slot is empty, so Initialize can restore
        // the team next time.
        for (int i = 0; i < m_SelectedUnits.Length; i++)
        {
            Character unit = m_SelectedUnits[i];

            // A tournament slot holds a translated copy, so the owned unit is found again by
            // classID. If no owned unit matches, the slot is saved as INVALID_ID.
            if (m_Tournament != null)
            {
                if (unit != null)
                {
                    unit = BlitzHelper.currentUser.GetUnitByClassID(unit.classID);
                }
            }

            string key = m_Tournament == null ? REMEMBER_SELECTED_UNIT_KEY : REMEMBER_TOURNAMENT_UNIT_KEY;

            PlayerPrefs.SetInt(String.Format(key, i), unit == null ? INVALID_ID : unit.unitID );
        }
    }

    /// <summary>
    /// Hit test for drops, passed to Array.FindIndex: it is true when the pointer lies inside the
    /// panel's screen rectangle, and the first matching slot wins.
    /// </summary>
    private static Predicate<MapHeroPanel> DRAG_SLOT_PREDICATE = delegate(MapHeroPanel x)
    {
        return Util.ScreenRectForRectTransform(x.transform as RectTransform).Contains(Input.mousePosition);
    };

    /// <summary>
    /// The same pointer-in-rectangle test for the opponent's panels; UnitDroppedEvent uses it only
    /// to decide whether to show the "PvpEnemies" hint.
    /// </summary>
    private static Predicate<MapHeroPanel> DRAG_SLOT_ENEMY_PREDICATE = delegate(MapHeroPanel x)
    {
        return Util.ScreenRectForRectTransform(x.transform as RectTransform).Contains(Input.mousePosition);
    };
    
    void Update()
    {
        //We might have gotten our gold back, update the text color
        if (!BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, Mathf.CeilToInt(m_RefreshCost)))
        {
            // The colour is checked every frame, so the cost turns white again as soon as the
            // player has enough coins.
            m_NewEnemyCost.color = ColorConstants.outOfResources;
        }
        else
        {
            m_NewEnemyCost.color = Color.white;
        }

        // A touch is recorded only on the frame the button goes down, and only on the first slot
        // panel that contains the pointer.
        if (Input.GetMouseButtonDown(0))
        {
            for (int i = 0; i < m_SelectedPanels.Length; i++)
            {
                if (Util.ScreenRectForRectTransform(m_SelectedPanels[i].transform as RectTransform).Contains(Input.mousePosition))
                {
                    m_InTouch = true;
                    m_TouchedWindowIndex = i;
                    m_InitialTouchPosition = Input.mousePosition;
                    break;
                }
            }
        }

        // The touch becomes a drag once the pointer has moved more than 1% of the screen width
        // from the press point (for example 19.2 pixels on a 1920-wide screen) or has left the
        // slot. After OnWindowDrag empties the slot, later frames call it again but it returns
        // early because the slot is null.
        if (m_InTouch)
        {
            if (!Input.GetMouseButton(0))
            {
                m_InTouch = false;
            }
            else if (Vector3.Distance(Input.mousePosition, m_InitialTouchPosition) > Screen.width * 0.01f ||
                !Util.ScreenRectForRectTransform(m_SelectedPanels[m_TouchedWindowIndex].transform as RectTransform).Contains(Input.mousePosition))
            {
                // Locked slot panels never hand their unit over to a drag.
                if(!m_SelectedPanels[m_TouchedWindowIndex].isLocked) {
                    OnWindowDrag(m_TouchedWindowIndex);
                }
            }
        }

        if (m_DraggingUnitID != INVALID_ID)
        {
            // Moves the floating tile with the pointer; dividing by the canvas scale turns screen
            // pixels into the canvas's anchored units.
            m_DraggableUnitTile.GetRectTransform().anchoredPosition = Input.mousePosition / Util.GetCanvasScale(m_DraggableUnitTile.GetRectTransform());
            if (!Input.GetMouseButton(0))
            {
                // A release drops the unit. m_Dragging is still set to true on this frame, and the
                // else branch clears it on the next frame because UnitDroppedEvent resets
                // m_DraggingUnitID.
                UnitDroppedEvent();
            }

            m_Dragging = true;

            //For each selected panel, update the panel's drag state
            foreach (MapHeroPanel mapHeroPanel in m_SelectedPanels)
            {
                mapHeroPanel.Unselect();
                mapHeroPanel.SetDragging(m_Dragging);
            }
        }
        else
        {
            m_Dragging = false;

            //For each selected panel, update the panel's drag state
            foreach (MapHeroPanel mapHeroPanel in m_SelectedPanels)
            {
                mapHeroPanel.SetDragging(m_Dragging);
            }
        }

        //Grab scroll-rect
        if (m_ScrollRect == null)
        {
            // If the field was not assigned, the ScrollRect is looked up in the children on a
            // later frame.
            m_ScrollRect = GetComponentInChildren<ScrollRect>();
        }

        //Update over-flow edge gradients
        //Show gradients if we need to scroll, otherwise hide them
        if (m_ScrollRect != null)
        {
            // When the content is narrower than the viewport nothing can scroll, so both edge
            // gradients are hidden. Otherwise the left gradient shows once the view has scrolled
            // off the start, and the right one until the view reaches the end.
            if (m_ScrollRect.viewport.rect.width > m_ScrollRect.content.rect.width)
            {
                m_LeftEdgeGradient.gameObject.SetActive(false);
                m_RightEdgeGradient.gameObject.SetActive(false);
            }
            else
            {
                m_LeftEdgeGradient.gameObject.SetActive(m_ScrollRect.normalizedPosition.x > Core.Util.SUPER_LOW_PRECISION_EPSILON);
                m_RightEdgeGradient.gameObject.SetActive(m_ScrollRect.normalizedPosition.x < 1 - Core.Util.SUPER_LOW_PRECISION_EPSILON);
            }
        }
    }
    
    /// <summary>
    /// Refreshing the opponent is only possible outside tournaments. Input is blocked and the
    /// button disabled until OnNewOpponent runs.
    /// </summary>
    public void ButtonNewOpponent()
    {
        if (m_Tournament == null && BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, Mathf.CeilToInt(m_RefreshCost), true))
        {
            Singleton<LoadingManager>.Instance.EnableInputBlocker();
            m_NewEnemyButton.interactable = false;
            Singleton<BrawlManager>.Instance.NewOpponent(OnNewOpponent);
        }
    }

    /// <summary>
    /// On a failed or empty response the blocker and button are restored and the current opponent
    /// stays. On success the opponent is replaced, the blocker is released right away, and the
    /// button is re-enabled only when the brawl lookup answers.
    /// </summary>
    private void OnNewOpponent(ServerObjects.ServerObj_Response response)
    {
        if (response == null || !response.success || response.oppData == null)
        {
            Singleton<LoadingManager>.Instance.DisableInputBlocker();
            m_NewEnemyButton.interactable = true;
            return;
        }
        
        SetOpponent(response);
        
        Singleton<BrawlManager>.Instance.GetBrawl((brawl) => 
        {
            m_NewEnemyButton.interactable = true;
            if (brawl == null) return;
            // Shows the "in your brawl" marker when the new opponent's userID appears among the
            // brawl's users.
            m_InYourBrawl.SetActive(brawl.users.Any(x => x.userID == m_CachedOppData[0].userID));
        });
        
        Singleton<LoadingManager>.Instance.DisableInputBlocker();
    }

    void UpdateNewOppCost(int refreshCount)
    {
        // The cost grows with the server's refresh count; the same number is shown in the button
        // and checked by Update each frame.
        m_RefreshCost = BrawlManager.CalculateNewOpponentCost(refreshCount);
        m_NewEnemyCost.text = m_RefreshCost.ToString();
    }

    //updates any listed enemies to show their current power total
    void UpdateEnemies()
    {
        // Every opponent panel is hidden first, and one is shown again per valid unit, in order.
        // Panels are indexed by m_EnemyUnits.Count, so the number of valid units must not exceed
        // m_EnemyPanels.Length.
        for (int i = 0; i < m_EnemyPanels.Length; i++)
        {
            m_EnemyPanels[i].gameObject.SetActive(false);
        }

        m_EnemyUnits.Clear();

        // If the opponent has no units, every panel stays hidden and the opponent power text keeps
        // its previous value.
        if (m_CachedOppData[0].units == null)
        {
            return;
        }

        int powerSum = 0;
        foreach (ServerObjects.pvpUnitObj unit in m_CachedOppData[0].units.Values)
        {
            // Units that are null, have class ID INVALID_ID or have no known template are skipped
            // and use no panel.
            if (unit != null && unit.classID != INVALID_ID)
            {
                GSCharacter template = GSCharacter.ByClassID(unit.classID);
                if (template == null)
                {
                    continue;
                }


                // Translate hero to tournament max exp/rank
                bool maxed = false;

                int exp = unit.exp;
                int rank = unit.rank;

                if (m_Tournament != null)
                {
                    // Tournament rank is the lower of the cap and the real rank: with a cap of 3,
                    // rank 5 becomes 3 and rank 2 stays 2. Experience is clamped to the cap for
                    // the same rarity.
                    rank = Mathf.Min(m_Tournament.GetRankForRarity(template.rarity), rank);

                    int maxExp = m_Tournament.GetExpForRarity(template.rarity);

                    if (exp >= maxExp)
                    {
                        exp = maxExp;
                        maxed = true;
                    }
                }

                // Rebuilds the enemy as a full Character from its template, so displayPower and
                // level match how the player's own units are built.
                Character character = Character.FromCharacter(template, exp, rank, unit.unitID);

                // Awakenings
                if (unit.unitKeys != null)
                {
                    character.unitKeys = unit.unitKeys;
                }

                m_EnemyPanels[m_EnemyUnits.Count].gameObject.SetActive(true);
                // The rounded power is both shown on the panel and added to the sum, so the total
                // always equals the sum of the visible numbers.
                int power = Mathf.RoundToInt(character.displayPower);
                m_EnemyPanels[m_EnemyUnits.Count].Setup(character);
                m_EnemyPanels[m_EnemyUnits.Count].m_HeroPower.text = power.ToString();

                if (m_Tournament != null)
                {
                    // Passes whether the enemy has reached the tournament level for its rarity, so
                    // the panel can mark it as maxed.
                    m_EnemyPanels[m_EnemyUnits.Count].SetLevel(character.rarity, character.level, character.level >= m_Tournament.GetLevelForRarity(character.rarity));
                }

                m_EnemyPanels[m_EnemyUnits.Count].Unselect();

                powerSum += power;
                m_EnemyUnits.Add(character);
            }
        }

        m_OpponentPowerTotal.text = powerSum.ToString();
    }

    /// <summary>
    /// Tapping a filled slot works in two steps: the first tap selects it and unselects every other
    /// slot, and a second tap while it is selected empties the slot. Empty slots, and units with no
    /// roster panel, are ignored.
    /// </summary>
    public void ButtonClearSlot(int slotIndex)
    {
        Character unit = m_SelectedUnits[slotIndex];
        if (unit == null)
        {
            return;
        }
        
        if (!m_HeroPanels.ContainsKey(unit.unitID))
        {
            Debug.LogError(String.Format("MapHeroPicker.ButtonClearSlot: Trying to clear slot filled by a unit with an ID({0}) which does not exist in the list of owned units.", unit.unitID));
            return;
        }
        
        //If this is the first time we've touched the panel, just select it
        //If the panel is already touched and enabled, then release the panel
        if(!m_SelectedPanels[slotIndex].m_Selected.activeSelf) 
        {  
            for (int i = 0; i < m_SelectedPanels.Length; i ++) 
            {
                m_SelectedPanels[i].Unselect();
            }
            m_SelectedPanels[slotIndex].Select();
        }
        else 
        {
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
            // Restores the empty-slot look: the ScaleBounce target for this slot index is shown
            // again, and the portrait, rarity, power and level widgets are reset or hidden.
            GetComponent<ScaleBounce>().m_TargetTransforms[slotIndex].gameObject.SetActive(true);
            m_SelectedPanels[slotIndex].m_CharacterPortrait.m_CharacterImage.SetSprite("PvP_Empty_Slot");
            m_SelectedPanels[slotIndex].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
            m_SelectedPanels[slotIndex].m_HeroPower.transform.parent.gameObject.SetActive(false);
            m_SelectedPanels[slotIndex].m_MaxLevel.gameObject.SetActive(false);
            m_SelectedPanels[slotIndex].m_LevelText.SetActive(false);
            m_SelectedPanels[slotIndex].Unselect();
            m_SelectedPanels[slotIndex].InvalidateCharacter();
            // Only after the slot is nulled does UpdateSelectedHeroes recount the team, freeing
            // roster panels that were disabled while the team was full.
            m_SelectedUnits[slotIndex] = null;
            UpdateSelectedHeroes();
        }
    }
    
    /// <summary>
    /// Starts dragging a unit out of a filled slot. The same checks as ButtonClearSlot guard it.
    /// </summary>
    void OnWindowDrag(int slotIndex)
    {
        Character unit = m_SelectedUnits[slotIndex];
        if (unit == null)
        {
            return;
        }
            
        if (!m_HeroPanels.ContainsKey(unit.unitID))
        {
            Debug.LogError(String.Format("MapHeroPicker.OnWindowDrag: Trying to clear slot filled by a unit with an ID({0}) which does not exist in the list of owned units.", unit.unitID));
            return;
        }
            
        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_pickup");

        // Selecting the panel first makes the ButtonClearSlot call below take its emptying branch
        // instead of merely selecting the slot.
        m_SelectedPanels[slotIndex].Select();
            
        ButtonClearSlot(slotIndex);

        // The unit has already been removed from its slot, so dropping it anywhere else simply
        // leaves the slot empty.
        UnitDragStartEvent(unit, 0);
    }

    /// <summary>
    /// The unit's roster panel is hidden while it is carried, and scrolling is turned off so the
    /// drag does not also scroll the roster.
    /// </summary>
    void UnitDragStartEvent(Character character, int unitIndex)
    {
        m_HeroPanels[character.unitID].SetSelected(true);
        m_HeroPanels[character.unitID].gameObject.SetActive(false);
        m_ScrollRect.enabled = false;

        m_DraggableUnitTile.InitializeStaticCharacter(character, String.Empty);
        ZoopAnimation.StartZoop(m_DraggableUnitTile.gameObject, true);

        m_DraggingUnitID = character.unitID;
        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_pickup");
        // Runs Update at once so the tile jumps to the pointer in the same frame, instead of one
        // frame later.
        Update();
    }

    /// <summary>
    /// A long press on a roster panel opens the hero info menu for that character.
    /// </summary>
    void UnitHoldEvent(Character character, int unitIndex)
    {
        if (character != null)
        {
            VillageManager.Instance.OpenMenu<Menu_HeroInfo>(VillageManager.MenuType.Menu_HeroInfo, (menu) =>
                {
                    menu.Setup(character, false);
                });
        }
    }

    /// <summary>
    /// Called from Update when the button is released during a drag.
    /// </summary>
    void UnitDroppedEvent()
    {
        int dragSlotIndex = Array.FindIndex(m_SelectedPanels, DRAG_SLOT_PREDICATE);        
        int indexEnemy = Array.FindIndex(m_EnemyPanels, DRAG_SLOT_ENEMY_PREDICATE);

        //If we are dropping the unit into a slot, load the dragged unit into it
        if (dragSlotIndex >= 0)
        {
            // Dropping on a slot replaces whatever unit was there. The carried unit's roster panel
            // stays hidden, and UpdateSelectedHeroes, reached through LoadUnit, refreshes the
            // highlights.
            LoadUnit(dragSlotIndex, m_HeroPanels[m_DraggingUnitID].GetCharacter());
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_assign");
        }
        else 
        {
            // A drop outside every slot shows the roster panel again and unselects it. The hint
            // appears only when the drop lands on an opponent panel.
            m_HeroPanels[m_DraggingUnitID].SetSelected(false);
            m_HeroPanels[m_DraggingUnitID].gameObject.SetActive(true);
            
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
            if (indexEnemy >= 0)
                Tooltip.Get().OpenTooltip("PvpEnemies");//Display a helpful hint to players dragging their hero to the opponent panel
        }
        
        ZoopAnimation.StartZoop(m_DraggableUnitTile.gameObject, false);
        m_DraggingUnitID = INVALID_ID;
        // Relayouts the roster and turns scrolling back on after either outcome.
        UpdateUnitScrollRect();
    }

    void UpdateUnitScrollRect()
    {
        // Showing or hiding roster panels changes the content width, so the layout is applied
        // again and the scroll position is clamped back into 0–1.
        m_ScrollRect.content.GetComponent<UILayout>().ApplyLayout();
        m_ScrollRect.enabled = true;
        m_ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(m_ScrollRect.horizontalNormalizedPosition);
    }

    /// <summary>
    /// Places character c in slot selectionIndex and overwrites any unit already there.
    /// </summary>
    void LoadUnit(int selectionIndex, Character c)
    {
        m_SelectedUnits[selectionIndex] = c;
        GetComponent<ScaleBounce>().m_TargetTransforms[selectionIndex].gameObject.SetActive(false);
        m_SelectedPanels[selectionIndex].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(true);
        // Holding a filled slot calls OnPlayerUnitHold, which cancels the pending touch so a long
        // press does not turn into a drag.
        m_SelectedPanels[selectionIndex].AdvancedSetUp(selectionIndex, c, null, null, OnPlayerUnitHold);
        m_SelectedPanels[selectionIndex].m_HeroPower.transform.parent.gameObject.SetActive(true);
        m_SelectedPanels[selectionIndex].Unselect();

        int power = Mathf.RoundToInt(c.displayPower);
        m_SelectedPanels[selectionIndex].m_HeroPower.text = power.ToString();

        if (m_Tournament != null)
        {
            m_SelectedPanels[selectionIndex].SetLevel(c.rarity, c.level, c.level >= m_Tournament.GetLevelForRarity(c.rarity));
        }

        UpdateSelectedHeroes();
    }

    /// <summary>
    /// Must run before StartBattle, because the match uses the opponent cached here and the team
    /// restored here.
    /// </summary>
    public void Initialize(ServerObjects.ServerObj_Response opponentData, TournamentEvent tournament = null)
    {
        //Cache whether this is a tournament match or a regular pvp match
        m_Tournament = tournament;  

        // Replace the default random opponents with the placement match fakes if we aren't done
        int placementMatchesCompleted = 0;
        // Each placement-match key found on the user counts as one completed placement match.
        for (int i = 0; i < DB.PvpDB.s_PlacementMatchkeys.Length; i++)
        {
            if (BlitzHelper.currentUser.keys.ContainsKey(DB.PvpDB.s_PlacementMatchkeys[i]))
            {
                placementMatchesCompleted++;
            }
        }
        // The fake phase applies only outside tournaments and only while some placement matches
        // are not done. With three keys and one completed, the fakes are chosen with index 1.
        bool inFakePhase = m_Tournament == null && placementMatchesCompleted < DB.PvpDB.s_PlacementMatchkeys.Length;
        if (inFakePhase)
        {
            DB.PvpDB.ReplaceEnemiesWithFakes(ref opponentData.oppData, placementMatchesCompleted);
        }

        // Set-up the game screen
        SetOpponent(opponentData);
        // Refreshing the opponent is offered only in a regular match after the placement matches
        // are done.
        m_NewEnemyButtonFrame.SetActive(m_Tournament == null && !inFakePhase);
        m_DraggableUnitTile.gameObject.SetActive(false);
        
        // Player background
        m_PlayerName.text = BlitzHelper.currentUser.GetUsername();
        m_PlayerGuild.text = GetPlayerGuildText();
        SetupPlayerGuildFlag();
        // In a tournament, the player's tournament trophy count is shown when that state is
        // available; otherwise the regular PVP trophy count is used.
        m_PlayerTrophyCount.text = m_Tournament != null && TournamentEvent.currentState != null ? TournamentEvent.currentState.personalTrophies.ToString() : BlitzHelper.currentUser.pvpTrophies.ToString();
        if( m_PlayerAvatarContainer )
        {
            PlayerAvatar avatar = PlayerAvatar.Instantiate(m_PlayerAvatarContainer);
            avatar.SetupForLocalUser();
        }

        // Trophies
        string trophyIcon = UI.Util.GetPVPTrophyIcon(m_Tournament != null);
        m_PlayerTrophies.SetSprite(trophyIcon);
        m_OpponentTrophies.SetSprite(trophyIcon);

        // Trophy tooltips
        if (m_Tournament == null)
        {
            m_PlayerTrophiesTooltip.SetTooltip("ArenaTrophy");
            m_OpponentTrophiesTooltip.SetTooltip("ArenaTrophy");
        }
        else
        {
            m_PlayerTrophiesTooltip.SetTooltip("TournamentTrophies");
            m_OpponentTrophiesTooltip.SetTooltip("TournamentTrophies");
        }

        // Defenders Bonus
        m_DefendersBonus = m_Tournament == null ? GSProperties.ByIdAsFloat("pvp opponent power multiplier") : m_Tournament.powerMultiplier;
        // Converts the multiplier to a percentage over the base, for example 1.15 to "15%" and 1.0
        // to "0%".
        m_DefendersBonusText.text = Mathf.RoundToInt(100 * (m_DefendersBonus - 1)) + "%";

        // Hero selector
        List<ServerObjects.UserSideQuest> userSideQuests = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();
        // Collects the unit IDs of side quests that are not complete and have not yet ended. These
        // units are marked away in the roster and are never restored into a slot.
        List<int> heroesInSideQuests = userSideQuests == null ? new List<int>() : userSideQuests
                                                                                        .SelectMany(x => x != null && x.units != null && x.complete == 0 && x.endTS - DBTimeHelper.GetCurrentDBTimestamp() > 0 ? x.units : new int[]{} )
                                                                                        .ToList();     
        InitHeroes(userSideQuests, heroesInSideQuests);

        for (int i = 0; i < m_SelectedUnits.Length; i++)
        {		
            // Each slot is emptied before its saved choice is read. Saved IDs that are invalid,
            // away on a quest, or no longer owned leave the slot empty.
            m_SelectedUnits[i] = null;

            string key = m_Tournament == null ? REMEMBER_SELECTED_UNIT_KEY : REMEMBER_TOURNAMENT_UNIT_KEY;
            int savedUnitId = PlayerPrefs.GetInt(String.Format(key, i), INVALID_ID);  
            if (savedUnitId == INVALID_ID || heroesInSideQuests.Contains(savedUnitId))
            {
                continue;
            }

            Character unit = null;
            
            if (!BlitzHelper.currentUser.units.TryGetValue(savedUnitId, out unit))
            {
                continue;
            }

            if (m_Tournament == null)
            {
                MapHeroPanel panel = null;

                // In regular mode the slot receives the roster panel's character, not the raw
                // owned unit, so slots and panels share the same object.
                if (m_HeroPanels.TryGetValue(unit.unitID, out panel))
                {
                    LoadUnit(i, panel.GetCharacter());
                }
            }
            else
            {
                //We need to scan the results because the hero panels store the translated character values
                foreach (var panel in m_HeroPanels.Values)
                {
                    if (panel.GetCharacter().classID == unit.classID)
                    {
                        LoadUnit(i, panel.GetCharacter());
                        break;
                    }
                }
            }
        }
        // Every empty slot gets the placeholder look, and every slot, filled or not, starts
        // unselected.
        for (int i = 0; i < m_SelectedUnits.Length; i++)
        {
            if (m_SelectedUnits[i] == null)
            {
                m_SelectedPanels[i].m_HeroPower.transform.parent.gameObject.SetActive(false);
                GetComponent<ScaleBounce>().m_TargetTransforms[i].gameObject.SetActive(true);
                m_SelectedPanels[i].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
                m_SelectedPanels[i].m_CharacterPortrait.m_CharacterImage.SetSprite("PvP_Empty_Slot");
                m_SelectedPanels[i].UpdatePetDisplay();
            }
            m_SelectedPanels[i].Unselect();
        }
        
        UpdateSelectedHeroes();
        // The input blocker is released here, before the asynchronous brawl lookup, so the screen
        // is usable while that lookup is pending.
        Singleton<LoadingManager>.Instance.DisableInputBlocker();
        
        // Opponent background
        if( m_OpponentAvatarContainer )
        {
            PlayerAvatar avatar = PlayerAvatar.Instantiate(m_OpponentAvatarContainer);
            avatar.SetupForRemoteUser( m_CachedOppData[0].avatarClassID, m_CachedOppData[0].level );
        }
        
        // The brawl marker stays hidden until GetBrawl answers, and is only looked up for regular
        // PVP.
        m_InYourBrawl.SetActive(false);
        
        if( m_Tournament == null ) 
        {
            Singleton<BrawlManager>.Instance.GetBrawl((brawl) => 
            {
                m_InYourBrawl.SetActive(brawl != null && brawl.users.Any(x => x.userID == m_CachedOppData[0].userID));
            });
        }
    }
    
    /// <summary>
    /// Expects oppData to hold at least one entry, because element 0 is read right after caching.
    /// </summary>
    private void SetOpponent(ServerObjects.ServerObj_Response opponentData)
    {
        foreach (var opponent in opponentData.oppData)
        {
            if (opponent.pets != null)
            {
                // Replaces each opponent's server pet list with converted Pet objects before the
                // data is cached or handed on.
                opponent.pets = opponent.pets.Select(Pet.FromServer).ToList();
            }
        }

        // The full list of opponents is published for the battle setup; this screen itself only
        // displays element 0.
        BattleInitData.potentialOpponentsData = opponentData.oppData.ToList();
        m_CachedOppData = opponentData.oppData;

        if (Str.IsEmpty(m_CachedOppData[0].username))
        {
            m_OpponentName.text = ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser;
        }
        else
        {
            m_OpponentName.text = GameUtil.DecodeNonAsciiString(m_CachedOppData[0].username);
        }
        m_OpponentGuildName.text = GetOpponentGuildText(m_CachedOppData[0]);
        m_OpponentTrophyCount.text = m_CachedOppData[0].numTrophies.ToString();
        SetupOpponentGuildFlag(m_CachedOppData[0]);
        UpdateEnemies();
        UpdateNewOppCost(opponentData.refreshCount);
    }

    /// <summary>
    /// Existing panels are destroyed first, so repeated calls to Initialize do not stack duplicate
    /// panels.
    /// </summary>
    void InitHeroes(List<ServerObjects.UserSideQuest> userSideQuests, List<int> heroesInSideQuests)
    {
        foreach (MapHeroPanel heroPanel in m_HeroPanels.Values)
        {
            if (heroPanel != null)
            {
                Destroy(heroPanel.gameObject);   
            }
        }
        m_HeroPanels.Clear();
        
        int count = 0;

        // Units are sorted by rising power and then read backwards, so the strongest comes first.
        // Powers 100, 300, 200 give panels 300, 200, 100, and count becomes each panel's index.
        List<Character> sortedUnitList = BlitzHelper.currentUser.units.Values.OrderBy(x => x.displayPower).ToList();
        for (int reversed = sortedUnitList.Count - 1; reversed >= 0; reversed--)
        {
            Character c = sortedUnitList[reversed];
            // heroID keeps the owned unit's ID before c may be swapped for a tournament copy; the
            // side-quest lookup below depends on it.
            int heroID = c.unitID;
            bool maxed = false;           

            // Translate hero to tournament max exp/rank
            if (m_Tournament != null)
            {
                int rank = Math.Min(m_Tournament.GetRankForRarity(c.rarity), c.rank);
                int maxExp = m_Tournament.GetExpForRarity(c.rarity);

                maxed = c.GetExperience() >= maxExp;

                // Builds a tournament copy from the unit's template, with experience clamped to
                // the cap, rank capped and unit ID -1. The loop below adds one awaken key for each
                // level from 1 to awakenedLevel.
                Character tournamentUnit = Character.FromCharacter(GSCharacter.ByID(c.id), System.Math.Min(c.GetExperience(), maxExp), rank, -1);
                
                // Awakenings
                for (int a = 1; a <= c.awakenedLevel; a++)
                {
                    tournamentUnit.AddUnitKey(DB.AwakenDB.s_AwakenKeys[a], 1);
                }

                c = tournamentUnit;
            }

            MapHeroPanel panel = Instantiate(m_UnitPanelPrefab);
            panel.AdvancedSetUp(count, c, ButtonUnitSelected, UnitDragStartEvent, UnitHoldEvent);
            m_HeroPanels.Add(c.unitID, panel);
            panel.GetComponent<RectTransform>().SetParent(m_ScrollRect.content, false);
            count++;

            // A unit found in an active side quest has its panel marked away, using the first
            // quest that lists it.
            int index = heroesInSideQuests.FindIndex(x => { return x == heroID; });
            if (index > -1)
            {
                Debug.Log("Away in quest!!! " + heroID);
                
                ServerObjects.UserSideQuest heroSideQuest = userSideQuests.FirstOrDefault(x => x != null && x.units != null && x.units.Contains(heroID));
                if (heroSideQuest != null)
                {
                    Debug.Log("Got heroSideQuest");
                    panel.AwayOnQuest(heroSideQuest);
                }
                else
                {
                    Debug.Log("Couldn't find userSideQuest where the hero is WTF");
                }
            }            
            
            if (m_Tournament != null)
            {
                panel.SetLevel(c.rarity, c.level, maxed);
            }

            // Highlights the panel of any unit already sitting in a slot. UpdateSelectedHeroes
            // recomputes this whenever slots change.
            foreach (Character currentUnit in m_SelectedUnits)
            {
                if (currentUnit != null && currentUnit.unitID == c.unitID)
                {
                    panel.SetSelected(true);
                    break;
                }
            }
        }

        // The roster opens scrolled to its start, where the strongest units are.
        m_ScrollRect.horizontalNormalizedPosition = 0;
    }

    /// <summary>
    /// Recomputes everything that depends on the team: all highlights are cleared and then set for
    /// slotted units, rounded powers are summed, and the start button and its event effect are
    /// updated.
    /// </summary>
    void UpdateSelectedHeroes()
    {
        foreach (var keyVal in m_HeroPanels)
        {
            keyVal.Value.SetSelected(false);
        }

        foreach (Character unit in m_SelectedUnits)
        {
            if (unit != null)
            {
                MapHeroPanel panel = null;
                if (m_HeroPanels.TryGetValue(unit.unitID, out panel))
                {
                    panel.SetSelected(true);
                }
            }
        }
        int powerSum = 0;
        int heroCount = 0;
        for (int i = 0; i < m_SelectedUnits.Length; i++)
        {
            Character unit = m_SelectedUnits[i];
            if (unit != null)
            {
                int power = Mathf.RoundToInt(unit.displayPower);
                powerSum += power;

                heroCount++;
            }
        }
        m_PlayerPowerTotal.text = powerSum.ToString();
        
        m_ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(m_ScrollRect.horizontalNormalizedPosition);
        foreach (MapHeroPanel panel in m_HeroPanels.Values)
        {
            // When four slots are filled, every roster panel is disabled, so no fifth unit can be
            // picked.
            panel.SetDisabled(heroCount >= MAX_UNITS);
        }

        bool hasMinUnits = heroCount >= MIN_UNITS;
        // The fight button is enabled and shown in colour only when at least MIN_UNITS slots are
        // filled.
        m_StartGameButton.enabled = hasMinUnits;
        m_StartGameButton.GetComponent<UIDesaturater>().SetGreyscaled(!hasMinUnits);

        if (m_FightButtonEventFX != null)
        {
            m_FightButtonEventFX.SetActive(false);
            if (hasMinUnits)
            {
                // The event effect on the fight button appears only if some main-phase event of
                // type pvp_kills has the button-effect flag set and still has daily actions left.
                List<ProgressionEvent> scheduledPvpEvents = GSSchedule.GetPhaseAll<ProgressionEvent>(ScheduleState.MainPhase);
                for (int i = 0; i < scheduledPvpEvents.Count; i++)
                {
                    var rewardActions = scheduledPvpEvents[i].GetProgress().DailyActions;
                    bool hasRewardActions = rewardActions.HasActionsRemaining;                    
                    if (scheduledPvpEvents[i].progressionType == GSProgressionEvent.ProgressionType.pvp_kills && scheduledPvpEvents[i].actionButtonHasFX && hasRewardActions)
                    {
                        m_FightButtonEventFX.SetActive(true);
                        break;
                    }
                }
            }
        }
    }
    
    //This function will load a hero in to the player's party and change the scrollposition
    void ButtonUnitSelected(Character c, int unitIndex)
    {
        // Fills the first empty slot. If every slot is full, the tap does nothing.
        for (int i = 0; i < m_SelectedUnits.Length; i++)
        {
            Character unit = m_SelectedUnits[i];
            if (unit == null)
            {
                LoadUnit(i, c);
                Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
                Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_assign");
                UpdateUnitScrollRect();
                return;
            }
        }
    }

    void OnPlayerUnitHold(Character character, int index)
    {
        // Cancels the touch tracked by Update, so holding a slot does not also start dragging out
        // of it.
        m_InTouch = false;
    }

    //Starts the battle with the selected characters
    public void StartBattle()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

        // Guards against a second tap starting two matches. The flag is cleared only when the
        // server starts no match, so each Initialize needs a fresh instance.
        if (m_MatchStarted)
        {
            return;
        }

        // A team with no units returns without setting m_MatchStarted, so the player can add units
        // and tap again.
        bool isEmpty = true;
        for (int i = 0; i < m_SelectedUnits.Length; i++)
        {
            if (m_SelectedUnits[i] != null)
            {
                isEmpty = false;
                break;
            }
        }

        if (isEmpty)
        {
            return;
        }

        m_MatchStarted = true;

        // The defenders' multiplier from the latest Initialize is stamped on every enemy right
        // before the match starts.
        foreach (Character item in m_EnemyUnits)
        {
            item.multiplier = m_DefendersBonus;
        }

        if (m_Tournament == null)
        {
            StartPVP();
        }
        else
        {
            StartTournament();
        }
    }

    void StartPVP()
    {
        // Builds parallel lists of unit IDs and rounded powers in slot order. The defender team is
        // sent before the start-match request.
        List<int> selectedHeroPowers = new List<int>();
        List<int> selectedHeroIds = new List<int>();
        foreach (Character unit in m_SelectedUnits)
        {
            if (unit != null)
            {
                selectedHeroIds.Add(unit.unitID);
                selectedHeroPowers.Add(Mathf.RoundToInt(unit.displayPower));
            }
        }

        ServerManager.Instance.SendMSG_pvpSetPVPDefender(selectedHeroIds, selectedHeroPowers);

        var opponent = m_CachedOppData[0];
        ServerManager.Instance.SendMSG_pvpStartMatch(opponent.userID, OnPVPStartMatch);
    }

    /// <summary>
    /// Starts the PVP battle once the server has confirmed the match.
    /// </summary>
    private void OnPVPStartMatch(ServerObjects.ServerObj_Response respObj)
    {
        // A pvpID of 0 means the server did not start a match; the fight can be tapped again.
        if (respObj.pvpID == 0)
        {   
            m_MatchStarted = false;
            return;
        }
        // The battle never starts with no enemies; this path logs an error and leaves
        // m_MatchStarted set.
        if (m_EnemyUnits == null || m_EnemyUnits.Count == 0)
        {
            Debug.LogError("[menu_PvpMatchFound.cs]: ERROR! a server-confirmed battle is starting with an empty list of enemies.");
            return;
        }

        List<Character> selectedUnitsArray = new List<Character>();
        List<int> actualHeroIDs = new List<int>();
        foreach (Character unit in m_SelectedUnits)
        {
            if (unit != null)
            {
                selectedUnitsArray.Add(unit);
                actualHeroIDs.Add(unit.unitID);
            }
        }
        var opponent = m_CachedOppData[0];
        Singleton<AnalyticsManager>.Instance.DoBattleStart(respObj, null, "pvp", opponent.userID, actualHeroIDs);
        BattleStart.StartMultBattle(selectedUnitsArray, m_EnemyUnits, respObj.stealTokenCounts, respObj.pvpID, opponent);
    }

    /// <summary>
    /// Each tournament copy is mapped back to the owned unit with the same classID. Copies with no
    /// owned unit are left out of defenderIds.
    /// </summary>
    private void StartTournament()
    {
        // Get the start match messages
        List<int> defenderIds = new List<int>();
        foreach (Character unit in m_SelectedUnits)
        {
            if (unit != null)
            {
                Character ownedUnit = BlitzHelper.currentUser.GetUnitByClassID(unit.classID);
                if (ownedUnit != null)
                {
                    defenderIds.Add(ownedUnit.unitID);
                }
            }
        }

        var opponent = m_CachedOppData[0];
        ServerManager.Instance.SendMSG_tournamentStartMatch(opponent.userID, defenderIds, (ServerObjects.ServerObj_Response resp) =>
        {
            OnTournamentStart(resp, defenderIds);
        });
    }

    /// <summary>
    /// A non-empty error text or a non-zero error code counts as failure and clears m_MatchStarted,
    /// so the fight button works again.
    /// </summary>
    void OnTournamentStart(ServerObjects.ServerObj_Response respObj, List<int> actualHeroIDs)
    {
        if (!Str.IsEmpty(respObj.error) || respObj.errorCode != 0)
        {
            Debug.LogError("menu_PvpMatchFound.OnTournamentStart() Failed to start match " + respObj.error + " " + respObj.errorCode);
            m_MatchStarted = false;
            return;
        }

        List<Character> selectedUnitsArray = new List<Character>();
        foreach (Character unit in m_SelectedUnits)
        {
            if (unit != null)
            {
                selectedUnitsArray.Add(unit);
            }
        }

        var opponent = m_CachedOppData[0];
        Singleton<AnalyticsManager>.Instance.DoBattleStart(respObj, null, "tournament", opponent.userID, actualHeroIDs);
        // The battle uses the same enemy list that StartBattle stamped with the multiplier, on the
        // tournament's map.
        BattleStart.StartTournamentBattle(selectedUnitsArray, m_EnemyUnits, respObj.stealTokenCounts, opponent, m_Tournament.mapID);
    }

    private string GetPlayerGuildText()
    {
        LocalUser user = BlitzHelper.currentUser;

        // The player counts as being in a guild only when guild info exists and its guildID is
        // non-zero; otherwise the localized "no guild" text is shown.
        if (user.guild != null && user.guild.guildInfo != null && user.guild.guildInfo.guildID != 0)
        {
            return user.guild.guildInfo.name;
        }

        return LocUtil.Localize("TXT_SCRIPTS_Generic_NoGuild");
    }

    private void SetupPlayerGuildFlag()
    {
        LocalUser user = BlitzHelper.currentUser;

        if (user.guild != null && user.guild.guildInfo != null && user.guild.guildInfo.guildID != 0)
        {
            string flagSprite = VillageManager.Instance.GetGuildFlag(user.guild.guildInfo.flag);
            m_PlayerGuildFlag.SetSprite(flagSprite);
            m_PlayerGuildFlag.gameObject.SetActive(true);
            m_PlayerNoGuildIcon.SetActive(false);
        }
        else
        {
            m_PlayerGuildFlag.gameObject.SetActive(false);
            m_PlayerNoGuildIcon.SetActive(true);
        }
    }

    private string GetOpponentGuildText(ServerObjects.pvpOppData opponent)
    {
        // The opponent's guild name is shown only when the guildID is non-zero and the name is
        // non-empty. The flag in SetupOpponentGuildFlag checks only the ID.
        if(opponent.guildID != 0 && !string.IsNullOrEmpty(opponent.guildName))
        {
            return opponent.guildName;
        }

        return LocUtil.Localize("TXT_SCRIPTS_Generic_NoGuild");
    }

    private void SetupOpponentGuildFlag(ServerObjects.pvpOppData opponent)
    {
        if (opponent.guildID != 0)
        {
            string flagSprite = VillageManager.Instance.GetGuildFlag(opponent.guildFlag);
            m_OpponentGuildFlag.SetSprite(flagSprite);
            m_OpponentGuildFlag.gameObject.SetActive(true);
            m_OpponentNoGuildIcon.SetActive(false);
        }
        else
        {
            m_OpponentGuildFlag.gameObject.SetActive(false);
            m_OpponentNoGuildIcon.SetActive(true);            
        }
    }

    private void OnInfoButtonClicked()
    {
        m_PropertyTooltipZoop.ZoopEvent(true);
    }
    
    public void ChangeTopConfig()
    {
        // Does nothing when no VillageManager instance exists.
        if (VillageManager.Instance != null)
        {
            VillageManager.Instance.SetTopVisible(true, false, true, false, false, false, false, false, false, false, ReadoutEvent.ReadoutCategory.defaulted);
        }
    }
    
    private void OnPetActivated(Pet pet, string source)
    {
        // Refreshes the pet display on the first slot panel whose character has the activated
        // pet's unitID.
        for (int i = 0; i < m_SelectedPanels.Length; i++)
        {
            Character unit = m_SelectedPanels[i].GetCharacter();            

            if (unit != null && pet.unitID == unit.unitID)
            {
                m_SelectedPanels[i].UpdatePetDisplay();
                break;
            }
        }
    }
}
