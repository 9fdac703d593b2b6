using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle screen's UI: the skill menu, the skill activation banner, the wave banner, the
/// overhead panels and the draft dungeon panels.
/// </summary>
public class BattleUIManager : MonoBehaviour
{
    private static BattleUIManager s_Instance;

    public DraftDungeonBattleMenu draftDungeonMenu;
    public DraftDungeonPostBattlePanel draftDungeonPostBattle;
    public menu_BattleOptions battleOptionsMenu;
    public Behaviour skillActivationPanel;
    public SkillSelectionPanelBehaviour skillSelectionPanel;
    public WaveIndicatorPanelBehaviour waveIndicatorPanel;

    private List<DMCharacterUIHandler> m_CharacterUIHandlers = new List<DMCharacterUIHandler>();
    private Character m_MenuCharacter;

    public static BattleUIManager Instance()
    {
        return s_Instance;
    }

    private void Awake()
    {
        s_Instance = this;
    }

    private void OnDestroy()
    {
        if (s_Instance == this)
        {
            s_Instance = null;
        }
    }

    /// <summary>
    /// Opens the skill menu for the character and targets the first possible target of its first
    /// usable skill.
    /// </summary>
    public void initSkillMenu(List<Skill> skills, Character character)
    {
        m_MenuCharacter = character;
        if (skillSelectionPanel != null)
        {
            skillSelectionPanel.gameObject.SetActive(true);
            skillSelectionPanel.init(skills);
        }
    }

    /// <summary>
    /// A pick in the tutorial, as if the player pressed the slot.
    /// </summary>
    public void tutorialSkillSelect(int index)
    {
        if (skillSelectionPanel != null)
        {
            skillSelectionPanel.buttonPressed(index);
        }
    }

    public void hideSkillMenu()
    {
        if (skillSelectionPanel != null)
        {
            skillSelectionPanel.hide();
        }
    }

    public void clearBottomBar()
    {
    }

    public void hideAllOverheadPanels()
    {
    }

    public void minimizeOverheadPanels()
    {
    }

    public void updateProgressText(int wave)
    {
    }

    public IEnumerator ShowWaveIndicator(string areaName, string levelName, int wave, int maxWaves)
    {
        if (waveIndicatorPanel != null)
        {
            waveIndicatorPanel.ShowWaveMessage(areaName, levelName, wave, maxWaves);
        }
        yield break;
    }

    public IEnumerator DisplayMapRule(DB.MapDB.MapItem map)
    {
        yield break;
    }

    public void ShowSkillActivation(GSSkill skill)
    {
    }

    public void SetTarget(BattleCharacter target)
    {
        BattleManager battleManager = BattleManager.Instance();
        if (battleManager != null && battleManager.skillManager != null)
        {
            battleManager.skillManager.m_TargetedCharacter = target;
        }
    }

    public DMCharacterUIHandler FindCharacterUIHandler(BattleCharacter battleCharacter)
    {
        return m_CharacterUIHandlers.Find(x => x != null && x.battleCharacter == battleCharacter);
    }

    /// <summary>
    /// The draft dungeon's pick panel shown in battle.
    /// </summary>
    public class DraftDungeonBattleMenu : MonoBehaviour
    {
        public void DraftForCharacterSetup(List<Character> drafted, List<Character> pool)
        {
            throw new System.NotImplementedException();
        }

        public void ReplaceDeadCharacter(BattleCharacter deadCharacter, List<Character> pool)
        {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// The draft dungeon's panel after a won battle.
    /// </summary>
    public class DraftDungeonPostBattlePanel : MonoBehaviour
    {
        public void Initialize()
        {
            throw new System.NotImplementedException();
        }
    }
}
