using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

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
    public TeamPanel teamPanel;
    public SkillSelectionPanelBehaviour skillSelectionPanel;
    public WaveIndicatorPanelBehaviour waveIndicatorPanel;
    public Text skillActivationText;
    public GameObject battleOverPanel;
    public Text battleOverText;
    /// <summary>
    /// Where the battle-over panel of a won battle lists a row per hero with its gain of experience.
    /// </summary>
    public Transform heroRewardRows;
    /// <summary>
    /// Shown after the rows for each hero that reached a new level, one after the other.
    /// </summary>
    public submenu_LevelUp levelUpPopup;
    public float skillActivationDuration = 1.0f;
    public float waveIndicatorDuration = 1.5f;
    /// <summary>
    /// How long a test battle's result shows before going back to the tester.
    /// </summary>
    public float testBattleResultDuration = 2.0f;

    private List<DMCharacterUIHandler> m_CharacterUIHandlers = new List<DMCharacterUIHandler>();
    private Character m_MenuCharacter;
    private List<Skill> m_MenuSkills;
    // The selected skill's last valid target.
    private BattleCharacter m_Target;
    private bool m_Leaving;

    public static BattleUIManager Instance()
    {
        return s_Instance;
    }

    private void Awake()
    {
        s_Instance = this;
    }

    private void Start()
    {
        if (skillSelectionPanel != null)
        {
            skillSelectionPanel.onSkillSelected += SkillSelected;
        }
        BattleManager.onBattleOver += BattleOver;
    }

    private void OnDestroy()
    {
        if (s_Instance == this)
        {
            s_Instance = null;
        }
        if (skillSelectionPanel != null)
        {
            skillSelectionPanel.onSkillSelected -= SkillSelected;
        }
        BattleManager.onBattleOver -= BattleOver;
    }

    /// <summary>
    /// Opens the skill menu for the character and targets the first possible target of its first
    /// usable skill.
    /// </summary>
    public void initSkillMenu(List<Skill> skills, Character character)
    {
        m_MenuCharacter = character;
        m_MenuSkills = skills;
        m_CharacterUIHandlers.ForEach(x => x.Show(x.gameObject.activeSelf));
        Debug.Log("Player turn: " + character.id + ", skills: " + string.Join(", ", skills.ConvertAll(x => x.displayName + (x.IsUseable() ? "" : " (not usable)"))));
        if (skillSelectionPanel != null)
        {
            skillSelectionPanel.gameObject.SetActive(true);
            skillSelectionPanel.init(skills);
        }
    }

    /// <summary>
    /// A skill picked on the panel (or by init) becomes the active hero's selected skill. The target
    /// stays when the skill can reach it, else it moves to the skill's first possible target, and
    /// the reticles show the skill's targets.
    /// </summary>
    private void SkillSelected(int index, bool userInitiated)
    {
        BattleManager battleManager = BattleManager.Instance();
        BattleCharacter active = BattleManager.GetActiveCharacter();
        if (battleManager == null || active == null || m_MenuSkills == null || index < 0 || index >= m_MenuSkills.Count
            || BattleManager.GetCurrentState() != BattleManager.BattleState.PLAYER_SKILL_SELECTION || !m_MenuSkills[index].IsUseable())
        {
            return;
        }
        Skill skill = m_MenuSkills[index];
        active.selectedSkill = skill;
        List<BattleCharacter> targets = SkillTargetManager.SkillTarget.ToCharacterList(SkillTargetManager.GetAllPossibleTargets(active, skill));
        if (targets.Count == 0)
        {
            return;
        }
        BattleCharacter target = battleManager.skillManager.m_TargetedCharacter;
        if (target == null || !targets.Contains(target))
        {
            target = targets[0];
        }
        battleManager.skillManager.m_TargetedCharacter = target;
        m_Target = target;
        battleManager.setupTargetIndicators(active.character, skill);
        Debug.Log("Selected " + skill.displayName + " of " + active.character.id + ", target " + target.name + " (targets: " + string.Join(", ", targets.ConvertAll(x => x.name)) + ")");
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
        m_MenuSkills = null;
        if (skillSelectionPanel != null && skillSelectionPanel.gameObject.activeSelf)
        {
            skillSelectionPanel.dismissTooltip();
            skillSelectionPanel.hide();
        }
    }

    /// <summary>
    /// The bottom bar's unit info (the team panel) is put away while an action plays; a tap shows it
    /// again.
    /// </summary>
    public void clearBottomBar()
    {
        if (teamPanel != null)
        {
            teamPanel.gameObject.SetActive(false);
        }
    }

    public void hideAllOverheadPanels()
    {
        m_CharacterUIHandlers.ForEach(x => x.Show(false));
    }

    /// <summary>
    /// While an action plays the overhead panels shrink; a player's turn shows them in full.
    /// </summary>
    public void minimizeOverheadPanels()
    {
        m_CharacterUIHandlers.ForEach(x => x.Show(x.gameObject.activeSelf, true));
    }

    /// <summary>
    /// A wave has started: each of its units gets an overhead panel, shown in full.
    /// </summary>
    public void updateProgressText(int wave)
    {
        List<BattleCharacter> units = BattleManager.GetAllCurrentCharacters();
        if (units == null)
        {
            return;
        }
        foreach (BattleCharacter unit in units)
        {
            if (unit == null)
            {
                continue;
            }
            DMCharacterUIHandler handler = FindCharacterUIHandler(unit);
            if (handler != null)
            {
                handler.Show(true);
            }
            else
            {
                GameObject panel = new GameObject("Overhead " + unit.name, typeof(RectTransform));
                panel.transform.SetParent(transform, false);
                handler = panel.AddComponent<DMCharacterUIHandler>();
                handler.SetBattleCharacter(unit);
                m_CharacterUIHandlers.Add(handler);
            }
        }
    }

    /// <summary>
    /// Shows the wave banner for waveIndicatorDuration, then hides it.
    /// </summary>
    public IEnumerator ShowWaveIndicator(string areaName, string levelName, int wave, int maxWaves)
    {
        Debug.Log("Wave " + wave + "/" + maxWaves + " of " + areaName + " - " + levelName);
        if (waveIndicatorPanel == null)
        {
            yield break;
        }
        waveIndicatorPanel.gameObject.SetActive(true);
        waveIndicatorPanel.ShowWaveMessage(areaName, levelName, wave, maxWaves);
        yield return new WaitForSeconds(waveIndicatorDuration);
        waveIndicatorPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// The map's rule as a tooltip.
    /// </summary>
    public IEnumerator DisplayMapRule(DB.MapDB.MapItem map)
    {
        Debug.Log("Map rule: " + map.rule);
        Tooltip.Get().OpenTooltip(map.rule, waveIndicatorDuration);
        yield return new WaitForSeconds(waveIndicatorDuration);
    }

    /// <summary>
    /// The skill's name on the activation banner for skillActivationDuration.
    /// </summary>
    public void ShowSkillActivation(GSSkill skill)
    {
        Debug.Log("Skill activation: " + skill.displayName);
        if (skillActivationPanel == null)
        {
            return;
        }
        if (skillActivationText != null)
        {
            skillActivationText.text = skill.localizedDisplayName;
        }
        skillActivationPanel.gameObject.SetActive(true);
        StartCoroutine(HideSkillActivation());
    }

    private IEnumerator HideSkillActivation()
    {
        yield return new WaitForSeconds(skillActivationDuration);
        skillActivationPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the skill's target and its reticles. A unit the selected skill can't reach is no
    /// target: the last valid one stays.
    /// </summary>
    public void SetTarget(BattleCharacter target)
    {
        BattleManager battleManager = BattleManager.Instance();
        if (battleManager == null || battleManager.skillManager == null)
        {
            return;
        }
        BattleCharacter active = BattleManager.GetActiveCharacter();
        bool choosing = active != null && active.selectedSkill != null && BattleManager.GetCurrentState() == BattleManager.BattleState.PLAYER_SKILL_SELECTION;
        if (choosing && !target.isValidTarget && m_Target != null)
        {
            Debug.Log(target.name + " is no target of " + active.selectedSkill.displayName);
            target = m_Target;
        }
        battleManager.skillManager.m_TargetedCharacter = target;
        m_Target = target;
        if (teamPanel != null)
        {
            // The targeted unit's info panel: its stats and skills, set up again even for the unit
            // already shown (TeamPanel keeps a unit's panel as it was).
            teamPanel.battleCharacter = null;
            teamPanel.Select(target);
        }
        if (choosing)
        {
            battleManager.setupTargetIndicators(active.character, active.selectedSkill);
            Debug.Log("Target " + target.name + " (tap again to confirm)");
        }
    }

    /// <summary>
    /// The battle's end: the result shows; a test battle goes back to the tester after
    /// testBattleResultDuration. Any other battle reports the result to the server, hands its
    /// answer to BattleManager.RewardsReceived and waits for Continue.
    /// </summary>
    private void BattleOver(bool playerWin, List<BattleCharacter> usedHeroes, List<BattleCharacter> defeatedEnemies)
    {
        hideSkillMenu();
        BattleInitData.lastBattleWon = playerWin;
        Debug.Log("Battle over: " + (playerWin ? "won" : "lost") + ", heroes: " + string.Join(", ", usedHeroes.ConvertAll(x => x.character.id + " " + Mathf.RoundToInt(x.character.hp) + "/" + Mathf.RoundToInt(x.character.maxHP)))
            + ", enemies defeated: " + defeatedEnemies.Count);
        if (battleOverPanel != null)
        {
            battleOverPanel.SetActive(true);
        }
        if (battleOverText != null)
        {
            battleOverText.text = playerWin ? "Victory" : "Defeat";
        }
        if (BattleInitData.isBattleTest)
        {
            StartCoroutine(ContinueAfter(testBattleResultDuration));
            return;
        }
        int wave = BattleManager.Instance() != null ? BattleManager.Instance().currentWave : 0;
        List<int> expBefore = usedHeroes.ConvertAll(x => x.character.GetExperience());
        ServerManager.Instance.SendMSG_battleOver(playerWin, new ServerObjects.FriendshipObj[0], null, null, wave, delegate (ServerObjects.ServerObj_Response response)
        {
            if (playerWin && response.success)
            {
                StartCoroutine(ShowHeroRewards(usedHeroes, expBefore));
            }
            BattleOverData.AddItemsFromResponse(response);
            if (response.curAdded != null)
            {
                BattleOverData.currencyGained = response.curAdded;
            }
            BattleManager.RewardsReceived(response, playerWin);
        });
    }

    /// <summary>
    /// The row of each hero with its gain of the battle's experience (BattleDB's rewards, what the server grants each
    /// hero that fought); after the rows' gain, the level-up popup of each hero that levelled (the player's hero as the
    /// battleOver reply left it), each closed before the next.
    /// </summary>
    private IEnumerator ShowHeroRewards(List<BattleCharacter> heroes, List<int> expBefore)
    {
        DB.BattleDB.BattleRewardObj rewards = DB.BattleDB.GetBattleRewards(BattleInitData.GetBattleID());
        int gain = rewards != null ? rewards.userExp : 0;
        List<int> levelled = new List<int>();
        for (int i = 0; i < heroes.Count; i++)
        {
            Character hero = heroes[i].character;
            listItem_RewardUnit row = listItem_RewardUnit.Instantiate(hero, expBefore[i], expBefore[i] + gain);
            row.transform.SetParent(heroRewardRows, false);
            row.StartAnim();
            if (Mathf.Min(GSLevelExperience.levelFromExperience(hero.rarity, expBefore[i] + gain), hero.maxLevel) > GSLevelExperience.levelFromExperience(hero.rarity, expBefore[i]))
            {
                levelled.Add(i);
            }
        }
        yield return new WaitForSeconds(1f);
        foreach (int i in levelled)
        {
            Character levelledHero;
            BlitzHelper.currentUser.units.TryGetValue(heroes[i].character.unitID, out levelledHero);
            levelUpPopup.ShowLevelUp(levelledHero ?? heroes[i].character, heroes[i].battleChar.GetAnimator().gameObject, expBefore[i], expBefore[i] + gain);
            yield return new WaitWhile(() => levelUpPopup.gameObject.activeSelf);
        }
    }

    private IEnumerator ContinueAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        ContinuePressed();
    }

    /// <summary>
    /// Leaves the battle (the battle-over panel's button).
    /// </summary>
    public void ContinuePressed()
    {
        if (m_Leaving || !BattleManager.IsBattleOver())
        {
            return;
        }
        m_Leaving = true;
        Singleton<PostBattleClearManager>.Instance.EnterVillage();
    }

    public DMCharacterUIHandler FindCharacterUIHandler(BattleCharacter battleCharacter)
    {
        return m_CharacterUIHandlers.Find(x => x != null && x.battleCharacter == battleCharacter);
    }

    /// <summary>
    /// The draft dungeon's pick panel shown in battle: open until Pick (or, for a replacement,
    /// Skip).
    /// </summary>
    public class DraftDungeonBattleMenu : MonoBehaviour
    {
        private List<Character> m_Drafted;
        private List<Character> m_Pool;
        private BattleCharacter m_DeadCharacter;

        public void DraftForCharacterSetup(List<Character> drafted, List<Character> pool)
        {
            Open(drafted, pool, null);
        }

        public void ReplaceDeadCharacter(BattleCharacter deadCharacter, List<Character> pool)
        {
            Open(null, pool, deadCharacter);
        }

        private void Open(List<Character> drafted, List<Character> pool, BattleCharacter deadCharacter)
        {
            m_Drafted = drafted;
            m_Pool = pool;
            m_DeadCharacter = deadCharacter;
            Debug.Log((deadCharacter != null ? "Replace " + deadCharacter.character.id : "Draft a hero") + ": " + string.Join(", ", pool.ConvertAll(x => x.id)));
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Takes the pool's hero at index: into the team, or in the dead hero's place.
        /// </summary>
        public void Pick(int index)
        {
            if (m_Pool == null || index < 0 || index >= m_Pool.Count)
            {
                return;
            }
            Character picked = m_Pool[index];
            m_Pool.RemoveAt(index);
            if (m_DeadCharacter != null)
            {
                BattleManager.Instance().SwapCharacter(picked, m_DeadCharacter);
            }
            else
            {
                m_Drafted.Add(picked);
            }
            Skip();
        }

        public void Skip()
        {
            m_Pool = null;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The draft dungeon's panel after a won battle: open until Continue.
    /// </summary>
    public class DraftDungeonPostBattlePanel : MonoBehaviour
    {
        public void Initialize()
        {
            Debug.Log("Draft dungeon battle " + Singleton<DraftDungeonManager>.Instance.GetBattleIndex() + " won");
            gameObject.SetActive(true);
        }

        public void Continue()
        {
            gameObject.SetActive(false);
        }
    }
}
