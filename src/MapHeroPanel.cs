using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero tile of the team pickers: a hero (with tap, drag and hold callbacks), an enemy class,
/// an affinity or class requirement slot, or a dice item with a count. The unit ID comes from
/// AssetBundleHeroIcon. The tile's buttons call ButtonTapped, ButtonDragStarted and ButtonHeld.
/// </summary>
public class MapHeroPanel : AssetBundleHeroIcon
{
    public GameObject m_Selected;
    public SimpleCharacterPortrait m_CharacterPortrait;
    public Text m_HeroPower;
    public Image m_MaxLevel;
    public GameObject m_LevelText;
    public Text m_Level;
    public GameObject m_Disabled;
    public GameObject m_AwayOnQuest;
    public GameObject m_Dragging;
    public GameObject m_RequiredText;
    public Text m_ItemCount;
    public GameObject m_PetContainer;
    public SpriteSwapper m_PetImage;
    public int m_ClassID;
    public DB.SideQuestDB.SideQuestRequirements requirement;
    public bool isLocked;

    private int m_Index;
    private Character m_Character;
    private Action<Character, int> m_Tapped;
    private Action<Character, int> m_DragStarted;
    private Action<Character, int> m_Held;
    private bool m_IsItem;
    private int m_ItemID;
    private string m_DiceID;
    private int m_ItemCountValue;
    private bool m_ItemEnabled = true;
    private bool m_IsDisabled;
    private ServerObjects.UserSideQuest m_SideQuest;

    /// <summary>
    /// An enemy class tile, with its power when given.
    /// </summary>
    public void SimpleSetUp(int classID, float power = -1f)
    {
        m_ClassID = classID;
        m_Character = null;
        GSCharacter template = GSCharacter.ByClassID(classID);
        if (template != null)
        {
            m_CharacterPortrait.InitializeStaticCharacter(Character.FromCharacter(template, 0, 1));
        }
        m_HeroPower.gameObject.SetActive(power >= 0f);
        if (power >= 0f)
        {
            m_HeroPower.text = Mathf.RoundToInt(power).ToString();
        }
    }

    /// <summary>
    /// A hero tile: shows the hero and reports taps, drag starts and holds with the tile index.
    /// </summary>
    public void AdvancedSetUp(int index, Character character, Action<Character, int> tapped, Action<Character, int> dragStarted, Action<Character, int> held)
    {
        m_Index = index;
        m_Tapped = tapped;
        m_DragStarted = dragStarted;
        m_Held = held;
        m_IsItem = false;
        Setup(character);
    }

    /// <summary>
    /// A dice item tile with the number of dice the user holds.
    /// </summary>
    public void SetupAsItem(int index, int itemID, string diceID, int count, subMenu_HeroPicker picker, Action<Character, int> tapped, Action<Character, int> dragStarted)
    {
        m_Index = index;
        m_Tapped = tapped;
        m_DragStarted = dragStarted;
        m_Held = null;
        m_IsItem = true;
        m_ItemID = itemID;
        m_DiceID = diceID;
        m_ItemCountValue = count;
        m_Character = null;
        m_UnitID = 0;
        m_CharacterPortrait.InitializeItemPortrait(itemID);
        m_ItemCount.text = "x" + count;
        EnableItem();
    }

    /// <summary>
    /// Shows the hero's portrait, power, level and pet.
    /// </summary>
    public void Setup(Character character)
    {
        m_Character = character;
        m_UnitID = character.unitID;
        m_ClassID = character.classID;
        m_CharacterPortrait.InitializeStaticCharacter(character);
        m_HeroPower.gameObject.SetActive(true);
        m_HeroPower.text = Mathf.RoundToInt(character.displayPower).ToString();
        SetLevel(character.rarity, character.level, character.level >= character.maxLevel);
        UpdatePetDisplay();
    }

    /// <summary>
    /// An affinity requirement slot.
    /// </summary>
    public void AffinitySetUp(string affinity)
    {
        m_Character = null;
        m_UnitID = 0;
        m_CharacterPortrait.m_CharacterImage.SetSprite("Ico_Affinity_" + affinity);
    }

    public void SetLevel(int rarity, int level, bool maxed)
    {
        m_LevelText.SetActive(!maxed);
        m_MaxLevel.gameObject.SetActive(maxed);
        m_Level.text = LocUtil.Localize("Text_LVL_Abreviated", level);
    }

    public void UpdatePetDisplay()
    {
        Pet pet = m_Character != null ? m_Character.activePet : null;
        m_PetContainer.SetActive(pet != null);
        if (pet != null)
        {
            m_PetImage.SetSprite(pet.image, false);
        }
    }

    public Character GetCharacter()
    {
        return m_Character;
    }

    /// <summary>
    /// Drops the hero from the tile, leaving it empty.
    /// </summary>
    public void InvalidateCharacter()
    {
        m_Character = null;
        m_UnitID = 0;
        m_ClassID = 0;
    }

    public bool IsItem()
    {
        return m_IsItem;
    }

    public int GetItemID()
    {
        return m_ItemID;
    }

    public int GetItemCount()
    {
        return m_ItemCountValue;
    }

    public void ConsumeItem()
    {
        m_ItemCountValue = Mathf.Max(0, m_ItemCountValue - 1);
        m_ItemCount.text = "x" + m_ItemCountValue;
        if (m_ItemCountValue <= 0)
        {
            DisableItem();
        }
    }

    public void DisableItem()
    {
        m_ItemEnabled = false;
        m_Disabled.SetActive(true);
    }

    public void EnableItem()
    {
        m_ItemEnabled = m_ItemCountValue > 0;
        m_Disabled.SetActive(!m_ItemEnabled);
    }

    /// <summary>
    /// A hero that a die may roll: a hero tile, not away on a quest and below its level cap.
    /// </summary>
    public bool IsValidRandomSelection()
    {
        return !m_IsItem && m_Character != null && m_SideQuest == null && m_Character.level < m_Character.maxLevel;
    }

    public void SetSelected(bool selected)
    {
        m_Selected.SetActive(selected);
    }

    public void Select()
    {
        m_Selected.SetActive(true);
    }

    public void Unselect()
    {
        m_Selected.SetActive(false);
    }

    public void SetDisabled(bool disabled)
    {
        m_IsDisabled = disabled && !m_Selected.activeSelf;
        m_Disabled.SetActive(m_IsDisabled || m_SideQuest != null || (m_IsItem && !m_ItemEnabled));
    }

    public void SetDragging(bool dragging)
    {
        m_Dragging.SetActive(dragging);
    }

    /// <summary>
    /// Marks the hero as away on the quest; it can't be picked.
    /// </summary>
    public void AwayOnQuest(ServerObjects.UserSideQuest sideQuest)
    {
        m_SideQuest = sideQuest;
        m_AwayOnQuest.SetActive(sideQuest != null);
        m_Disabled.SetActive(sideQuest != null);
    }

    public void RequiredTextEnable(bool enable)
    {
        m_RequiredText.SetActive(enable);
    }

    public void ButtonTapped()
    {
        if (m_SideQuest == null && m_Tapped != null)
        {
            m_Tapped(m_Character, m_Index);
        }
    }

    public void ButtonDragStarted()
    {
        if (m_SideQuest == null && m_DragStarted != null)
        {
            m_DragStarted(m_Character, m_Index);
        }
    }

    public void ButtonHeld()
    {
        if (m_Held != null)
        {
            m_Held(m_Character, m_Index);
        }
    }
}
