/*
 * Builds a side-quest team. Initialize stores the quest, resets every slot to INVALID_ID,
 * configures each visible slot from the quest's requirements and then calls InitHeroes, which
 * spawns one MapHeroPanel per owned hero into the scroll list and marks heroes already away on
 * quests. Heroes reach slots in three ways: by tap, where ButtonUnitSelected fills the first free
 * slot; by drag, where UnitDragStartEvent starts it, Update follows the pointer and
 * UnitDroppedEvent resolves it; or by ButtonAutoTeam. LoadUnit and UnLoadUnit keep
 * m_SelectedUnits, the list panels' hidden state and the start button in step. Update also turns a
 * press-and-move on a filled slot into a drag back out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class submenu_sideQuestTeamSelect : SubMenu
{
	public UnityEngine.UI.Button m_StartGameButton;
	public SimpleCharacterPortrait m_DraggableUnitTile;
	public UnityEngine.UI.ScrollRect m_ScrollRect;
	public MapHeroPanel m_UnitPanelPrefab;
	/// <summary>
	/// Panels spawned by InitHeroes, ordered from highest to lowest display power; an index here is
	/// the unitIndex passed to the drag, tap and load methods.
	/// </summary>
	private MapHeroPanel[] m_HeroPanels = new MapHeroPanel[0];
	/// <summary>
	/// Unit ID per slot, or INVALID_ID when empty; entry i pairs with m_PlayerUnits[i]. Only the
	/// first sideQuest.heroCount entries ever accept heroes.
	/// </summary>
	public int[] m_SelectedUnits = new int[MAX_SELECTABLE_UNITS];
	/// <summary>
	/// Slot widgets in the team row; Initialize hides those at or past the quest's heroCount.
	/// </summary>
	public MapHeroPanel[] m_PlayerUnits;
	/// <summary>
	/// Marks an empty slot, and is also compared with Array.FindIndex results, which are -1 when
	/// nothing matches.
	/// </summary>
	public static readonly int INVALID_ID = -1;
	public static readonly int MIN_UNITS = 1;
	/// <summary>
	/// Once m_SelectedUnitCount reaches this, UpdateCount disables every list panel.
	/// </summary>
	public static readonly int MAX_UNITS = 6;
	public static readonly int MAX_SELECTABLE_UNITS = 6;
	public UnityEngine.UI.Image m_LeftEdgeGradient;
	public UnityEngine.UI.Image m_RightEdgeGradient;
    public UnityEngine.UI.Text m_PowerText;
    public UnityEngine.UI.Text m_SuccessRateText;
    public UnityEngine.UI.Text m_StoryText;
    public UnityEngine.UI.Text m_QuestTitleText;
    public TooltipButton storyInfoButton;
    public Gradient successGradient;
	public GameObject m_Background;
    public System.Action<ServerObjects.UserSideQuest> fightButtonCb;
    /// <summary>
    /// Guards InitHeroes against rebuilding the list; ClearHeroPanels, ButtonClearSlot and the end
    /// of Initialize set it back to false.
    /// </summary>
    private bool m_Init = false;
	private bool m_Dragging;
	/// <summary>
	/// m_HeroPanels index of the hero being dragged, or -1 when no drag is running; Update keys all
	/// drag tracking on it.
	/// </summary>
	private int m_DraggingUnitIndex = -1;
	private int m_SelectedUnitCount = 0;
    /// <summary>
    /// Press tracking on a slot, set when the mouse goes down over one; Update uses it to tell a
    /// drag out of the slot from a plain tap.
    /// </summary>
    private bool m_InTouch = false;
    private Vector3 m_InitialTouchPosition = Vector3.zero;
	private int m_TouchedWindowIndex = 0;
    /// <summary>
    /// When true, OnWindowDrag only lets slot 0 be dragged.
    /// </summary>
    private bool tutorialLock = false;

    /// <summary>
    /// Quest definition looked up in Initialize; its heroCount, reqs and power drive slot limits,
    /// requirement checks and auto-fill.
    /// </summary>
    private DB.SideQuestDB.SideQuest sideQuest;
    private ServerObjects.UserSideQuest currentQuest;

	public MapHeroPanel[] GetHeroPanels()
	{
		return this.m_HeroPanels;
	}

	public bool IsInitialized()
	{
		return m_Init;
	}

	////////////////////////////
	// Public
	////////////////////////////

	public void ButtonClearSlot(int slotIndex)
	{
		if (m_SelectedUnits[slotIndex] == INVALID_ID)
		{
			return;
		}

		int mapHeroPanelIndex = System.Array.FindIndex(m_HeroPanels, (x) => x.GetUnitID() == m_SelectedUnits[slotIndex]);

		if (mapHeroPanelIndex == INVALID_ID)
		{
			Debug.LogError(string.Format("MapHeroPicker.ButtonClearSlot: Trying to clear slot filled by a unit with an ID({0}) which does not exist in the list of owned units.", m_SelectedUnits[slotIndex]));
			return;
		}
		// This branch runs only when the slot is not yet highlighted; the filled-slot test repeats
		// the guard above.
		if (m_PlayerUnits[slotIndex].m_Selected.activeSelf == false && m_SelectedUnits[slotIndex] != INVALID_ID)
		{
			for (int i = 0; i < m_PlayerUnits.Length; ++i)
			{
				m_PlayerUnits[i].Unselect();
			}
			m_PlayerUnits[slotIndex].Select();
		}
		else
		{
			Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
            RefreshSlot(slotIndex);

			m_SelectedUnits[slotIndex] = INVALID_ID;
			m_SelectedUnitCount -= 1;
			m_Init = false;

			// The list panel shown again is the removed hero's own.
			MapHeroPanel mapHeroPanelToDeselect = m_HeroPanels[mapHeroPanelIndex];
			if (mapHeroPanelToDeselect)
			{
				mapHeroPanelToDeselect.SetSelected(false);
				mapHeroPanelToDeselect.gameObject.SetActive(true);
			}

			UpdateCount();
			m_ScrollRect.horizontalNormalizedPosition = 0f;
            // Power is re-summed from every remaining slot, each adding its hero's displayPower
            // rounded; for example 1234.6 and 800.2 give 1235 + 800 = 2035.
            int totalPower = 0;
            for (int i = 0; i < m_SelectedUnits.Length; i++)
            {
                if (m_SelectedUnits[i] != INVALID_ID)
                {
                    int power = Mathf.RoundToInt(BlitzHelper.currentUser.units[m_SelectedUnits[i]].displayPower);
                    totalPower += power;
                    m_SelectedUnitCount++;
                }
            }
            m_PowerText.text = totalPower.ToString();
            float questPower = DB.SideQuestDB.GetSideQuestById(currentQuest.sideQuestID).power;
            // Percent is total over quest power, capped at 100 and truncated: 2035 over 2500 gives
            // 81.4, shown as 81%. The colour is taken from the uncapped ratio.
            float percent = Mathf.Min(100, (totalPower / questPower) * 100);
            int floor = (int)percent;
            m_SuccessRateText.text = floor.ToString() + "%";
            m_SuccessRateText.color = successGradient.Evaluate( (totalPower / questPower) );
		}
	}

	/// <summary>
	/// Empties slot selectionIndex and puts list panel unitIndex back, visible and unselected. The
	/// slot widget and the power texts are left as they are, so callers refresh them.
	/// </summary>
	private void UnLoadUnit(int unitIndex, int selectionIndex, int unitId)
	{
		m_SelectedUnits[selectionIndex] = INVALID_ID;
		Character character = BlitzHelper.currentUser.units[unitId];

		m_HeroPanels[unitIndex].SetSelected(false);
		m_HeroPanels[unitIndex].gameObject.SetActive(true);

		UpdateCount();
	}

	/// <summary>
	/// Re-applies selection limits: clamps the scroll position, disables every panel once MAX_UNITS
	/// are counted, and enables start only with at least MIN_UNITS heroes and the quest's special
	/// hero requirements met.
	/// </summary>
	private void UpdateCount()
	{
		m_SelectedUnitCount = m_SelectedUnits.Count(x => x != INVALID_ID);
		m_ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(m_ScrollRect.horizontalNormalizedPosition);

		foreach (MapHeroPanel panel in m_HeroPanels)
		{
			panel.SetDisabled(m_SelectedUnitCount >= MAX_UNITS);
		}
		bool IsStartBtnEnabled = m_SelectedUnitCount >= MIN_UNITS;
        IsStartBtnEnabled &= menu_SideQuests.HasRequiredCharactersForTeamSelect(this.currentQuest); // special requirements for Heroes.
        m_StartGameButton.enabled = IsStartBtnEnabled;


		// During the intro tutorial the start button's greyscale state is left unchanged.
		if (!IntroTutorialManager.isTutorial)
		{
			m_StartGameButton.GetComponent<UIDesaturater>().SetGreyscaled(!IsStartBtnEnabled);
		}
	}

	/// <summary>
	/// Lifts the hero out of a filled slot into a new drag. Select comes before ButtonClearSlot,
	/// whose emptying branch depends on the slot's selected state, so the slot clears in this one
	/// step; the hero's list panel is then picked up again by UnitDragStartEvent as the floating
	/// tile.
	/// </summary>
	private void OnWindowDrag(int slotIndex)
	{

		if (tutorialLock && slotIndex != 0)
			return;

		if (m_SelectedUnits[slotIndex] == INVALID_ID)
		{
			return;
		}

		int mapHeroPanelIndex = System.Array.FindIndex(m_HeroPanels, (x) => x.GetUnitID() == m_SelectedUnits[slotIndex]);

		if (mapHeroPanelIndex == INVALID_ID)
		{
			Debug.LogError(string.Format("MapHeroPicker.OnWindowDrag: Trying to clear slot filled by a unit with an ID({0}) which does not exist in the list of owned units.", m_SelectedUnits[slotIndex]));
			return;
		}

		Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_pickup");
		int selectedHeroId = m_SelectedUnits[slotIndex];

		m_PlayerUnits[slotIndex].Select();
        m_PlayerUnits[slotIndex].InvalidateCharacter();
		ButtonClearSlot(slotIndex);

		UnLoadUnit(mapHeroPanelIndex, slotIndex, selectedHeroId);
		Character character = BlitzHelper.currentUser.units[selectedHeroId];

		UnitDragStartEvent(character, mapHeroPanelIndex);
	}

	/// <summary>
	/// Starts dragging list panel unitIndex. It hides the panel and disables scrolling so pointer
	/// motion does not scroll the list, then shows the floating tile. Update is called once so the
	/// tile sits under the pointer in this same frame.
	/// </summary>
	private void UnitDragStartEvent(Character character, int unitIndex)
	{
		m_HeroPanels[unitIndex].SetSelected(true);
		m_HeroPanels[unitIndex].gameObject.SetActive(false);

		m_ScrollRect.enabled = false;

		m_DraggableUnitTile.InitializeStaticCharacter(character, string.Empty);
		ZoopAnimation.StartZoop(m_DraggableUnitTile.gameObject, true);

		m_DraggingUnitIndex = unitIndex;
		Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_pickup");
		Update();
	}

	/// <summary>
	/// A long hold on a list hero opens its info menu; a null character does nothing.
	/// </summary>
	private void UnitHoldEvent(Character character, int unitIndex)
	{
		if (character != null)
		{
			VillageManager.Instance.OpenMenu<Menu_HeroInfo>(VillageManager.MenuType.Menu_HeroInfo, (menu) => { menu.Setup(character, false); });
		}
	}

    /// <summary>
    /// Resets the power readout and hides the backdrop while the menu is off; OnEnable shows the
    /// backdrop again.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        this.m_PowerText.text = "0";
		
		this.m_Background.SetActive(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
		
		this.m_Background.SetActive(true);
	}

    void Update()
	{
        // A fresh press over a slot starts touch tracking for it; only the first slot containing
        // the pointer is taken.
        if (Input.GetMouseButtonDown(0))
        {
            for (int i = 0; i < m_PlayerUnits.Length; ++i)
            {
                if (Core.Util.ScreenRectForRectTransform(m_PlayerUnits[i].transform as RectTransform).Contains(Input.mousePosition))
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
            else if (Vector3.Distance(Input.mousePosition, m_InitialTouchPosition) > Screen.width * 0.01f || !Core.Util.ScreenRectForRectTransform(m_PlayerUnits[m_TouchedWindowIndex].transform as RectTransform).Contains(Input.mousePosition))
            {
                if(!m_PlayerUnits[m_TouchedWindowIndex].isLocked)
                {
                    OnWindowDrag(m_TouchedWindowIndex);
                }

            }
        }

        // While dragging, the tile follows the pointer, converted from screen pixels to canvas
        // units by the canvas scale, and releasing the button drops it. Every slot is unselected
        // and told a drag is running.
        if (m_DraggingUnitIndex >= 0)
		{
			m_DraggableUnitTile.GetRectTransform().anchoredPosition = Input.mousePosition / Core.Util.GetCanvasScale(m_DraggableUnitTile.GetRectTransform());

			if (!Input.GetMouseButton(0))
			{
				UnitDroppedEvent();
			}

			m_Dragging = true;
			for (int i = 0; i < m_PlayerUnits.Length; ++i)
			{
                m_PlayerUnits[i].Unselect();
				m_PlayerUnits[i].SetDragging(m_Dragging);
			}
		}
		else
		{
			m_Dragging = false;
			for (int i = 0; i < m_PlayerUnits.Length; ++i)
			{
				m_PlayerUnits[i].SetDragging(m_Dragging);
			}
		}

        // Falls back to a ScrollRect found among the children when none is assigned.
        if (m_ScrollRect == null)
        {
			m_ScrollRect = this.GetComponentInChildren<UnityEngine.UI.ScrollRect>();
		}

        if (m_ScrollRect != null)
        {
			// Edge gradients show only when the content is wider than the viewport, each side
			// hidden when the scroll lies within the epsilon of that end.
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
	}

	/// <summary>
	/// Resolves a drop. The target is the slot under the pointer. It is set to -1 when its affinity
	/// or class requirement rejects the dragged hero, or when it lies at or past heroCount. A valid
	/// slot that already holds a hero is emptied first, so the dragged hero replaces it. An invalid
	/// drop returns the hero to the list. In both cases the tile shrinks away, dragging ends and
	/// the list layout is reapplied.
	/// </summary>
	private void UnitDroppedEvent()
	{
		int slotIndex = System.Array.FindIndex(m_PlayerUnits, (x) => Core.Util.ScreenRectForRectTransform(x.transform as RectTransform).Contains(Input.mousePosition));

		if (slotIndex != INVALID_ID)
		{
            if(m_PlayerUnits[slotIndex].requirement != null)
            {
                int classID = m_PlayerUnits[slotIndex].m_ClassID;
                // Affinity slot: a hero found in the roster with a different affinity is refused.
                if (m_PlayerUnits[slotIndex].requirement.type == "affinity")
                {
                    Character chara = null;
                    BlitzHelper.currentUser.units.TryGetValue(m_HeroPanels[m_DraggingUnitIndex].GetUnitID(), out chara);
                    if (chara != null && chara.affinity != m_PlayerUnits[slotIndex].requirement.valueAsString)
                    {
                        slotIndex = -1;
                    }
                }
                else if(classID != 0)
                {
                    if (m_HeroPanels[m_DraggingUnitIndex].m_ClassID != classID)
                    {
                        slotIndex = -1;
                    }
                }
            }


		}

        // Slots beyond the quest's hero count never accept a drop, even when their widget is under
        // the pointer.
        if(slotIndex >= sideQuest.heroCount)
        {
            slotIndex = -1;
        }

		if (slotIndex >= 0)
		{
			if (m_SelectedUnits[slotIndex] != INVALID_ID)
			{

				int mapHeroPanelIndex = System.Array.FindIndex(m_HeroPanels, (x) => m_SelectedUnits[slotIndex] == x.GetUnitID());

				if (mapHeroPanelIndex == INVALID_ID)
				{
					Debug.LogError(string.Format("MapHeroPicker.UnitDroppedEvent: Cannot find index of map hero panel with id {0}.", m_SelectedUnits[slotIndex]));
					return;
				}

				UnLoadUnit(mapHeroPanelIndex, slotIndex, m_SelectedUnits[slotIndex]);
			}

			LoadUnit(m_DraggingUnitIndex, slotIndex, m_HeroPanels[m_DraggingUnitIndex].GetUnitID());

			Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
			Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_assign");
		}
		else
		{
			m_HeroPanels[m_DraggingUnitIndex].SetSelected(false);
			m_HeroPanels[m_DraggingUnitIndex].gameObject.SetActive(true);
			Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
		}

		ZoopAnimation.StartZoop(m_DraggableUnitTile.gameObject, false);

		m_DraggingUnitIndex = -1;

		UpdateUnitScrollRect();
	}

	/// <summary>
	/// Re-lays out the list after panels were hidden or shown, re-enables scrolling that a drag
	/// turned off, and clamps the position into 0..1 because the content width may have changed.
	/// </summary>
	private void UpdateUnitScrollRect()
	{
		m_ScrollRect.content.GetComponent<Core.UI.UILayout>().ApplyLayout();
		m_ScrollRect.enabled = true;
		m_ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(m_ScrollRect.horizontalNormalizedPosition);
	}

	/// <summary>
	/// Puts unitId into slot selectionIndex, then redraws every filled slot from m_SelectedUnits
	/// with its portrait, rarity and power badge, skipping IDs not in the roster. It sums the
	/// rounded display powers and recomputes the success text and colour the same way
	/// ButtonClearSlot does. Finally it hides the hero's list panel.
	/// </summary>
	private void LoadUnit(int unitIndex, int selectionIndex, int unitId)
	{
		m_SelectedUnits[selectionIndex] = unitId;
        int totalPower = 0;
        
		for (int i = 0; i < m_SelectedUnits.Length; i++)
		{
			if (m_SelectedUnits[i] != INVALID_ID && BlitzHelper.currentUser.units.ContainsKey(m_SelectedUnits[i]))
			{
				int power = Mathf.RoundToInt(BlitzHelper.currentUser.units[m_SelectedUnits[i]].displayPower);
						
				m_PlayerUnits[i].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(true);
				m_PlayerUnits[i].m_CharacterPortrait.m_iconPlus.gameObject.SetActive(false);
				// Slot portraits get OnUnitHold, which only ends touch tracking, instead of the
				// list's tap and drag handlers.
				m_PlayerUnits[i].AdvancedSetUp(i, BlitzHelper.currentUser.units[m_SelectedUnits[i]], null, null, OnUnitHold);
				
				m_PlayerUnits[i].m_HeroPower.transform.parent.gameObject.SetActive(true);
				m_PlayerUnits[i].Unselect();

                totalPower += power;
				m_PlayerUnits[i].m_HeroPower.text = power.ToString();
				m_SelectedUnitCount++;
			}
		}

        m_PowerText.text = totalPower.ToString();

		float questPower = DB.SideQuestDB.GetSideQuestById(currentQuest.sideQuestID).power;
		float percent = Mathf.Min(100, (totalPower/questPower) * 100);
        int floor = (int) percent;
        m_SuccessRateText.text = floor.ToString() + "%";
        m_SuccessRateText.color = successGradient.Evaluate( (totalPower / questPower) );

        m_HeroPanels[unitIndex].SetSelected(true);
		m_HeroPanels[unitIndex].gameObject.SetActive(false);
		
		UpdateCount();
	}

    /// <summary>
    /// Destroys every spawned list panel and leaves an empty array, so InitHeroes can fill the list
    /// again.
    /// </summary>
    private void ClearHeroPanels()
    {
        m_Init = false;

        if (m_HeroPanels == null)
            return;

        foreach(var panel in m_HeroPanels)
        {
            if(panel != null)
            {
                Destroy(panel.gameObject);
            }
        }
        m_HeroPanels = new MapHeroPanel[0];
    }

    public void Initialize(ServerObjects.UserSideQuest selectedUserSideQuest)
    {
        currentQuest = selectedUserSideQuest;
        for (int i = 0; i < m_SelectedUnits.Length; ++i)
        {
            m_SelectedUnits[i] = INVALID_ID;
        }

        m_DraggableUnitTile.gameObject.SetActive(false);

        sideQuest = DB.SideQuestDB.GetSideQuestById(selectedUserSideQuest.sideQuestID);

        // Requirements are sorted by type descending, which puts "classID" before "affinity"; slot
        // i then takes reqs[i]. The sorted list is written back onto the quest definition.
        if (sideQuest != null && sideQuest.reqs != null)
        {
            sideQuest.reqs = sideQuest.reqs.OrderByDescending(x => x.type).ToList();
        }

        storyInfoButton.SetCustomTooltip("<color=#55FFEAFF>" + sideQuest.localizedName + "</color>", sideQuest.localizedDescription + " <color=#FFFF80FF>" + I2.Loc.ScriptLocalization.TXT_SCRIPTS_SideQuests_HeroesOnQuestsCantBeUsed + "</color>");
        // The canvas is updated before StoryTextForString reads the story label's cached visible
        // character count.
        Canvas.ForceUpdateCanvases();

        m_StoryText.text = StoryTextForString(sideQuest.localizedDescription);
        m_QuestTitleText.text = sideQuest.localizedName;

        m_SuccessRateText.color = successGradient.Evaluate( 0f );
        m_SuccessRateText.text = "0%";
        m_PowerText.text = "0";
        // Slot i is shown only below heroCount. The first reqs.Count shown slots get a requirement
        // and the rest are open slots.
        for (int i=0; i<m_PlayerUnits.Length; i++)
        {
            if (i < sideQuest.heroCount)
            {
                m_PlayerUnits[i].gameObject.SetActive(true);
                if (sideQuest.reqs != null && sideQuest.reqs.Count > 0 && i < sideQuest.reqs.Count)
                {
                    SetCharacterSlot(sideQuest.reqs[i], i);
                }
                else
                {
                    SetCharacterSlot(i);
                }
            }
            else
            {
                m_PlayerUnits[i].gameObject.SetActive(false);
            }
        }

        InitHeroes();

        Singleton<LoadingManager>.Instance.DisableInputBlocker();
        // Reset so that a later InitHeroes call builds the list again.
        m_Init = false;
    }

	/// <summary>
	/// Rebuilds the list. It unlocks all slots and collects the unit IDs on cached side quests that
	/// are incomplete and whose end timestamp is still ahead. It spawns one panel per owned hero
	/// and marks those heroes as away.
	/// </summary>
	public void InitHeroes()
	{
		if (m_Init)
		{
			return;
		}
		m_Init = true;

        ClearHeroPanels();

        for (int i=0; i<m_PlayerUnits.Length; i++)
        {
            m_PlayerUnits[i].isLocked = false;
        }

		int index = 0;

        List<ServerObjects.UserSideQuest> currentQuests = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();

        // Null quests or null unit lists add nothing, and a null cached list gives an empty list.
        List<int> heroesInSideQuests = currentQuests?.SelectMany(x => (x != null && x.units != null && x.complete == 0 && x.endTS - DBTimeHelper.GetCurrentDBTimestamp() > 0 ? x.units : new int[0])).ToList() ?? new List<int>();

        List<Character> availableHeroes = BlitzHelper.currentUser.units.Values.OrderBy(x => x.displayPower).ToList();
		m_HeroPanels = new MapHeroPanel[availableHeroes.Count];
		// Walks the ascending list backwards so index 0 holds the strongest hero: powers 300, 500
		// and 900 fill panels 0, 1 and 2 with 900, 500 and 300.
		for (int i = availableHeroes.Count-1; i >= 0; --i, ++index)
		{
			MapHeroPanel heroPanel = GameObject.Instantiate(m_UnitPanelPrefab);
			heroPanel.AdvancedSetUp(index, availableHeroes[i], ButtonUnitSelected, UnitDragStartEvent, UnitHoldEvent);

            var checkIndex = heroesInSideQuests.FindIndex(x => x == availableHeroes[i].unitID);

            if(checkIndex > -1)
            {
                int hero = heroesInSideQuests[checkIndex];
                // The quest shown as the away reason is the first cached quest whose units contain
                // this hero.
                var userSideQuest = currentQuests.FirstOrDefault(x => x != null && x.units != null && x.units.Contains(hero) );
                if(userSideQuest != null)
                {
                    heroPanel.AwayOnQuest(userSideQuest);
                }
            }

			m_HeroPanels[index] = heroPanel;
			heroPanel.GetComponent<RectTransform>().SetParent(m_ScrollRect.content, false);
		}

		// For each slot, the first panel not away on a quest whose class ID equals the slot's class
		// ID is tapped in, which places it in the first free slot that accepts it.
		for (int i = 0; i < m_PlayerUnits.Length; ++i)
		{
			int unitIndex = System.Array.FindIndex(m_HeroPanels, (x) => x.m_ClassID == m_PlayerUnits[i].m_ClassID && !heroesInSideQuests.Contains(x.GetUnitID()));

			if (unitIndex != -1)
			{
        		ButtonUnitSelected(m_HeroPanels[unitIndex].GetCharacter(), unitIndex);
			}
		}

        // Slots with a class ID above 0 are locked, so Update will not let their hero be dragged
        // out.
        for (int i = 0; i < m_PlayerUnits.Length; ++i)
        {
            if (m_PlayerUnits[i].m_ClassID > 0)
            {
                m_PlayerUnits[i].isLocked = true;
            }
        }

        UpdateCount();
		m_ScrollRect.horizontalNormalizedPosition = 0f;
	}
    
	/// <summary>
	/// A hero already in a slot is taken out. Otherwise the hero goes to the first empty slot below
	/// heroCount. Only that first empty slot is tried: if its requirement rejects the hero, nothing
	/// is placed.
	/// </summary>
	public void ButtonUnitSelected(Character character, int unitIndex)
	{
		int unitId = m_HeroPanels[unitIndex].GetUnitID();

		for (int sIndex = 0; sIndex < m_SelectedUnits.Length; ++sIndex)
		{
			if (m_SelectedUnits[sIndex] == unitId)
			{
				RefreshSlot(sIndex);
				UnLoadUnit(unitIndex, sIndex, unitId);
				Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
				UpdateUnitScrollRect();

				return;
			}
		}

        var success = true;

		for (int sIndex = 0; sIndex < m_SelectedUnits.Length && sIndex < sideQuest.heroCount; ++sIndex)
		{
			if (m_SelectedUnits[sIndex] == INVALID_ID)
			{
                if (m_PlayerUnits[sIndex].requirement != null)
                {
                    int classID = m_PlayerUnits[sIndex].m_ClassID;
                    if (m_PlayerUnits[sIndex].requirement.type == "affinity")
                    {
                        Character chara = null;
                        BlitzHelper.currentUser.units.TryGetValue(unitId, out chara);
                        if (chara != null && chara.affinity != m_PlayerUnits[sIndex].requirement.valueAsString)
                        {
                            success = false;
                        }
                    }
                    else if (classID != 0)
                    {
                        if (m_HeroPanels[unitIndex].m_ClassID != classID)
                        {
                            success = false;
                        }
                    }
                }

                if(success)
                {
                    LoadUnit(unitIndex, sIndex, unitId);

                    Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
                    Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_assign");
                    UpdateUnitScrollRect();
                }

                return;
			}
		}
	}

    /// <summary>
    /// Auto-fills from heroes not away on active quests, strongest first. Each requirement takes
    /// the strongest matching hero. Then up to heroCount minus reqs.Count open slots take the
    /// strongest remaining heroes until the team's power exceeds the quest power by at least 1.
    /// </summary>
    public void ButtonAutoTeam()
    {
        if (currentQuest == null) { return; }

        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

        var slotsToCheck = sideQuest.heroCount - (sideQuest.reqs != null ? sideQuest.reqs.Count : 0);

        List<ServerObjects.UserSideQuest> currentQuests = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();

        List<int> heroesInSideQuests = currentQuests?.SelectMany(x => (x != null && x.units != null && x.complete == 0 && x.endTS - DBTimeHelper.GetCurrentDBTimestamp() > 0 ? x.units : new int[0])).ToList() ?? new List<int>();

        var allHeroes = BlitzHelper.currentUser.units.Values.Where(x => !heroesInSideQuests.Contains(x.unitID)).OrderByDescending(x => x.displayPower).ToList();

        List<Character> reqHeroes = new List<Character>();

        foreach(var req in sideQuest.reqs ?? new List<DB.SideQuestDB.SideQuestRequirements>())
        {
            Character hero = null;
            switch (req.type)
            {
                case "classID":
                    int id = req.valueAsInt;
                    if (id > 0)
                    {
                        hero = allHeroes.FirstOrDefault(x => x.classID == id);
                    }
                    else
                    {
                        Debug.LogError("Invalid side quest classID requirement: " + req.valueAsString);
                    }
                    break;
                case "affinity":
                    var affinity = req.valueAsString;
                    hero = allHeroes.FirstOrDefault(x => x.affinity == affinity);
                    break;
                default:
                    Debug.LogError("Unsupported side quest hero requirement type: " + req.type);
                    break;
            }
            if(hero != null)
            {
                reqHeroes.Add(hero);
                allHeroes.Remove(hero);
            }
            else
            {
                Debug.Log("Character is null and couldn't add to team");
            }
        }

        for(var i=0; i < slotsToCheck && allHeroes.Count > 0; ++i)
        {
            // With quest power 2000, picks of 1500 and then 600 give 2100, a distance of 100, so
            // the loop stops.
            var currentPower = reqHeroes.Sum(x => x.displayPower);
            var distance = currentPower - sideQuest.power;
            if (distance >= 1f) { break; }

            var nextHero = allHeroes.FirstOrDefault();

            reqHeroes.Add(nextHero);
            allHeroes.Remove(nextHero);
        }

        // Current picks are cleared, then each chosen hero is tapped in order. Requirement heroes
        // come first, in the same sorted order as the slots, so each lands in its matching slot.
        ClearSelectedUnits();

        foreach (var hero in reqHeroes)
        {
            int unitIndex = System.Array.FindIndex(m_HeroPanels, (x) => x.GetUnitID() == hero.unitID);
            if (unitIndex != -1)
            {
                ButtonUnitSelected(m_HeroPanels[unitIndex].GetCharacter(), unitIndex);
            }
        }
    }

    /// <summary>
    /// Empties every slot whose unit still has a list panel, restoring the slot's placeholder and
    /// returning the hero to the list. Only the success text is reset here.
    /// </summary>
    public void ClearSelectedUnits()
    {
        var i = 0;
        foreach (var unitID in m_SelectedUnits)
        {
            int unitIndex = System.Array.FindIndex(m_HeroPanels, (x) => x.GetUnitID() == unitID);
            if (unitIndex != -1)
            {
                RefreshSlot(i);
                UnLoadUnit(unitIndex, i, unitID);
            }
            ++i;
        }

        m_SuccessRateText.text = "0%";
    }

    /// <summary>
    /// Returns a slot widget to its empty look. Requirement slots show their class or affinity
    /// prompt, while open slots show the empty sprite and plus icon. Both set the unit ID to 0,
    /// which GetHeroIDsForQuest treats as empty.
    /// </summary>
    private void RefreshSlot(int slotIndex) 
    {
        if (m_PlayerUnits[slotIndex].requirement != null)
        {
            switch (m_PlayerUnits[slotIndex].requirement.type)
            {
                case "classID":
                    m_PlayerUnits[slotIndex].RequiredTextEnable(true);
                    m_PlayerUnits[slotIndex].SimpleSetUp(m_PlayerUnits[slotIndex].requirement.valueAsInt);
                    break;
                case "affinity":
                    m_PlayerUnits[slotIndex].RequiredTextEnable(true);
                    m_PlayerUnits[slotIndex].AffinitySetUp(m_PlayerUnits[slotIndex].requirement.valueAsString);
                    break;
            }
            m_PlayerUnits[slotIndex].m_HeroPower.transform.parent.gameObject.SetActive(false);
            m_PlayerUnits[slotIndex].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
            m_PlayerUnits[slotIndex].Unselect();
            m_PlayerUnits[slotIndex].m_UnitID = 0;
        }
        else
        {
            m_PlayerUnits[slotIndex].RequiredTextEnable(false);
            m_PlayerUnits[slotIndex].m_CharacterPortrait.m_CharacterImage.SetSprite("PvP_Empty_Slot");
            m_PlayerUnits[slotIndex].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
            m_PlayerUnits[slotIndex].m_CharacterPortrait.m_iconPlus.gameObject.SetActive(true);
            m_PlayerUnits[slotIndex].m_HeroPower.transform.parent.gameObject.SetActive(false);
            m_PlayerUnits[slotIndex].Unselect();
            m_PlayerUnits[slotIndex].m_UnitID = 0;
        }
    }

    /// <summary>
    /// Collects unit IDs from shown slots with a non-zero ID, and returns null when there are none.
    /// </summary>
    public List<int> GetHeroIDsForQuest()
    {
        List<int> ids = new List<int>();
        foreach (var panel in m_PlayerUnits)
        {
            if (panel.gameObject.activeSelf && panel.GetUnitID() != 0)
            {
                ids.Add(panel.GetUnitID());
            }
        }

        if (ids.Count > 0)
        {
            return ids;
        }
        else
        {
            print("ERROR: No Ids for SideQuest!");
            return null;
        }
    }

    /// <summary>
    /// Strips unit, class and requirement from every slot widget, so a later Initialize starts from
    /// bare slots.
    /// </summary>
    public void ClearUnitIDs()
    {
        foreach(var panel in m_PlayerUnits)
        {
            panel.m_UnitID = 0;
            panel.m_ClassID = 0;
        }
        foreach (var panel in m_PlayerUnits)
        {
            panel.requirement = null;
        }
    }

    /// <summary>
    /// Hands the current quest to the registered callback; with no callback, only the button sound
    /// plays.
    /// </summary>
    public void FightButtonClicked()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        if (fightButtonCb != null)
        {
            fightButtonCb(currentQuest);
        }
    }

    /// <summary>
    /// Stores the requirement on the slot. Only "classID" and "affinity" get a prompt, and the
    /// power badge, rarity and plus icon are hidden.
    /// </summary>
    public void SetCharacterSlot(DB.SideQuestDB.SideQuestRequirements req, int slot)
    {
        m_PlayerUnits[slot].requirement = req;

        if(req.type == "classID")
        {
            m_PlayerUnits[slot].RequiredTextEnable(true);
            m_PlayerUnits[slot].SimpleSetUp(req.valueAsInt);
        }
        else if (req.type == "affinity")
        {
            m_PlayerUnits[slot].RequiredTextEnable(true);
            m_PlayerUnits[slot].AffinitySetUp(req.valueAsString);
        }

        m_PlayerUnits[slot].m_HeroPower.transform.parent.gameObject.SetActive(false);
        m_PlayerUnits[slot].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
        m_PlayerUnits[slot].m_CharacterPortrait.m_iconPlus.gameObject.SetActive(false);
        m_PlayerUnits[slot].Unselect();
    }

    /// <summary>
    /// Makes slot an open slot with the empty sprite and plus icon and no requirement.
    /// </summary>
    public void SetCharacterSlot(int slot)
    {
        m_PlayerUnits[slot].requirement = null;

        m_PlayerUnits[slot].RequiredTextEnable(false);

        m_PlayerUnits[slot].m_HeroPower.transform.parent.gameObject.SetActive(false);
        m_PlayerUnits[slot].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
        m_PlayerUnits[slot].m_CharacterPortrait.m_CharacterImage.SetSprite("PvP_Empty_Slot");
        m_PlayerUnits[slot].m_CharacterPortrait.m_iconPlus.gameObject.SetActive(true);
        m_PlayerUnits[slot].Unselect();
    }

    /// <summary>
    /// Cuts text longer than the label's visible character count at the last whitespace before that
    /// count and appends "...". With 20 visible and spaces at 5, 12 and 25, it cuts at 12. If no
    /// whitespace lies before the count, the first whitespace is used; with none at all, the cut is
    /// at the count.
    /// </summary>
    public string StoryTextForString(string str)
    {
        int stringCountVisibleCount = m_StoryText.cachedTextGenerator.characterCountVisible;

        if (str.Length > stringCountVisibleCount)
        {
            var spaceCharacterIndex = new System.Collections.Generic.List<int>();

            for(int x = 0; x < str.Length; x++)
            {
                if (char.IsWhiteSpace(str[x]))
                {
                    spaceCharacterIndex.Add(x);
                }
            }

            int closestIndex = 0;

            for(int y = 0; y < spaceCharacterIndex.Count; y++)
            {
                if(spaceCharacterIndex[y] < stringCountVisibleCount)
                {
                    closestIndex = y;
                }
            }

            int cutIndex = spaceCharacterIndex.Count > 0 ? spaceCharacterIndex[closestIndex] : Mathf.Max(0, stringCountVisibleCount);
            str = str.Remove(cutIndex, str.Length - cutIndex);
            str += "...";
        }

        return str;
    }

    /// <summary>
    /// Looks the quest definition up again by ID and shows its reward chest.
    /// </summary>
    public void RewardInfoClicked()
    {
        DB.SideQuestDB.SideQuest sideQuest = DB.SideQuestDB.GetSideQuestById(currentQuest.sideQuestID);
        menu_SideQuests.RewardChestClicked(sideQuest);
    }

    /// <summary>
    /// A hold on a slot portrait only ends touch tracking, so the hold is not also taken as a drag
    /// out.
    /// </summary>
    private void OnUnitHold(Character character, int index)
    {
        m_InTouch = false;
    }

    /// <summary>
    /// Hides every top bar element while this menu is open, provided a VillageManager exists.
    /// </summary>
    public override void ChangeTopConfig()
    {
        if(VillageManager.Instance != null)
        {
            VillageManager.Instance.SetTopVisible(false, false, false, false, false, false, false, false, false, false, ReadoutEvent.ReadoutCategory.defaulted);
        }
    }
}
