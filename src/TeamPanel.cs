using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using I2.Loc;

/// <summary>
/// Shows one BattleCharacter's stats, status bar and skills, plus a skill-info popup. Opening the
/// popup for another character can switch back when it closes.
/// </summary>
public class TeamPanel : MonoBehaviour
{
    // Public Members
    public GameObject mainPanel;
    public SpriteSwapper heroImage;
    public SpriteSwapper affinityIcon;
    public SpriteSwapper rarityIcon;
    public Text nameText;
    public Text description;
    public Image raceIcon;
    public DMStrongWeakIndicators strongWeakIndicators;
    public Text hpText;
    public Text attackText;
    public Text powerText;

    public GameObject skillPrefab;
    public GameObject dividerPrefab;
    public Transform skillContainer;

    public GameObject skillInfoPopup;
    public GameObject closeSkillInfoPopup;

    public DMStatusBar m_StatusBar;
    public TooltipButton m_PropertyTooltip;

    [NonSerialized]
    public bool isBoss;
    [NonSerialized]
    public BattleCharacter battleCharacter;
    private List<TeamPanelSkill> teamPanelSkills;
    private bool initialized;

    // Private Consts
    static readonly float FIRST_FADE_DURATION = 0.25f;
    static readonly float LAST_FADE_DURATION = 0.5f;
    static readonly float SWIPE_DELTA_MINIMUM = 5f;

    private static readonly float ANIMATION_DURATION;

    // Private Members

    // This is used for storing the character that was viewed when we show more skill detail, so we can control replaying the select animation if the 
    //user hasn't viewed any other member in the mean time (much nicer, reduces animation time and doesn't force the user to re-watch an animation)
    private BattleCharacter rememberedBattleCharacter = null;
    // We keep a record of the path of the newly initialized hero image. Given we require reloading characters, and AssetBundle.LoadAsset is pretty slow we should exit early if the path has not changed.
    private string currentHeroImagePath;
    // Same as above.
    private string currentAffinityPath;

    #region API - Methods that a callers can call on this class

    public void ClearPotentialCleanse()
    {
        m_StatusBar.ClearPotentialCleanse();
    }

    public void DisplayPotentialCleanse(List<Effect> potentiallyRemovedEffects)
    {
        m_StatusBar.DisplayPotentialCleanse(potentiallyRemovedEffects);
    }

    public void Select(BattleCharacter battleCharacter)
    {
        SetupPanel(battleCharacter);
        ZoopAnimation.StartZoop(mainPanel, true);
    }

    public void Deselect()
    {
        ZoopAnimation.StartZoop(mainPanel, false);
    }

    private TeamPanel.AnimationState animationState = TeamPanel.AnimationState.Small;

    #endregion

    #region UI Callbacks

    // Called by the "MORE" button.
    public void ButtonShowMoreInfo()
    {
        // Acts as a toggle. Clearing rememberedBattleCharacter means closing will not switch
        // characters.
        if (closeSkillInfoPopup.activeSelf)
            ButtonHideMoreInfo();
        else
        {
            rememberedBattleCharacter = null;

            closeSkillInfoPopup.SetActive(true);
            ZoopAnimation.StartZoop(skillInfoPopup, true);
        }
    }

    /// <summary>
    /// When a different character is asked for, the current one is remembered so ButtonHideMoreInfo
    /// can restore it. The popup opens only after the panel has zoomed out and been rebuilt.
    /// </summary>
    public void ButtonShowMoreInfo(BattleCharacter battleCharacterToSelect)
    {
        if (this.battleCharacter != battleCharacterToSelect)
        {
            rememberedBattleCharacter = this.battleCharacter;

            ZoopAnimation.StartZoop(mainPanel, false, () =>
            {
                Select(battleCharacterToSelect);

                closeSkillInfoPopup.SetActive(true);
                ZoopAnimation.StartZoop(skillInfoPopup, true);
            });
        }
        else
        {
            closeSkillInfoPopup.SetActive(true);
            ZoopAnimation.StartZoop(skillInfoPopup, true);
        }
    }

    // Called by the (X) button.
    public void ButtonHideMoreInfo()
    {
        // Switches back only if the remembered character differs from the one shown. In that case
        // the panel zooms out first, then reselects.
        if (rememberedBattleCharacter != null)
        {
            if (rememberedBattleCharacter != this.battleCharacter)
            {
                ZoopAnimation.StartZoop(mainPanel, false, () =>
                {
                    Select(rememberedBattleCharacter);
                    rememberedBattleCharacter = null;
                });
            }
            else
            {
                rememberedBattleCharacter = null;
            }
        }

        closeSkillInfoPopup.SetActive(false);
        ZoopAnimation.StartZoop(skillInfoPopup, false);
    }

    #endregion

    #region Private API Methods - these are here to support the API methods (and are sometimes called directly by the behaviour, where API method might not be suitable)

    public void SetupPanel(BattleCharacter battleCharacter)
    {
        // Set before SetActive(true): activating can run Awake for the first time, and Awake hides
        // the panel unless this flag is set.
        initialized = true;

        gameObject.SetActive(true);

        // Same character: nothing is refreshed, so hp, stats and skills stay as they were at the
        // last setup.
        if (this.battleCharacter == battleCharacter)
            return;

        animationState = AnimationState.Small;
        this.battleCharacter = battleCharacter;

        // Paths are cached so an unchanged image is not loaded from the bundle again.
        if (!Core.Str.Equals(currentHeroImagePath, battleCharacter.character.image))
        {
            heroImage.SetSprite(battleCharacter.character.image);
            currentHeroImagePath = battleCharacter.character.image;
        }

        // Null names become empty. With both present, "Sir" and "Bob" give "SIR BOB". With one
        // missing, a leading or trailing space remains.
        string characterDisplayName = string.IsNullOrEmpty(battleCharacter.character.localizedDisplayName) ? string.Empty : battleCharacter.character.localizedDisplayName;
        string characterName = string.IsNullOrEmpty(battleCharacter.character.localizedName) ? string.Empty : battleCharacter.character.localizedName;
        nameText.text = characterDisplayName.ToUpper() + " " + characterName.ToUpper();
        description.text = battleCharacter.character.localizedRace.ToUpper();

        if (!Core.Str.Equals(currentAffinityPath, battleCharacter.character.affinityImage))
        {
            affinityIcon.SetSprite(battleCharacter.character.affinityImage);
            currentAffinityPath = battleCharacter.character.affinityImage;
        }
        rarityIcon.SetSprite(battleCharacter.character.rarityIcon);

        m_PropertyTooltip.SetTooltip(battleCharacter.character.affinity);

        // The epsilon is subtracted first so a value a hair above a whole number, like 100.00001,
        // shows 100 rather than 101. A value of 99.5 still shows 100.
        hpText.text = Mathf.CeilToInt(battleCharacter.character.hp - Core.Util.LOW_PRECISION_EPSILON).ToString();
        attackText.text = Mathf.RoundToInt(battleCharacter.character.SimulateAttackDamage()).ToString();
        powerText.text = Mathf.RoundToInt(battleCharacter.character.displayPower).ToString();

        // show strong/weak indicators for an enemy that is selected
        BattleCharacter active = BattleManager.Instance().characterTurnManager.activeCharacter;
        // Strong and weak hints appear only while a hero is acting and the viewed character is an
        // enemy. The active character must be non-null here.
        if (active.isHeroTeam && battleCharacter != null && !battleCharacter.isHeroTeam)
        {
            float mod = active.character.GetAffinityDamageModifier(battleCharacter.character);
            strongWeakIndicators.ShowBonusDamageEffect(mod);
        }
        else // otherwise clear them out
        {
            strongWeakIndicators.ClearBonusDamageEffects();
        }

        m_StatusBar.SetBattleCharacter(battleCharacter);

        // Destroy the skill info that our character has / had, we want to reinit after this with the new info
        int childCount = skillContainer.childCount;
        // Destroy is deferred to the end of the frame. The children keep their places, so
        // GetChild(i) with the count cached up front reaches every one.
        for (int i = 0; i < childCount; i++)
        {
            Destroy(skillContainer.GetChild(i).gameObject);
        }

        // The capacity is only a size hint; entries come from character.skills.
        teamPanelSkills = new List<TeamPanelSkill>(battleCharacter.activeSkills.Count);

        // Create a skill entry for each of the character's skills
        for (var skillIndex = 0; skillIndex < battleCharacter.character.skills.Count; skillIndex++)
        {
            GameObject child = GameObject.Instantiate(skillPrefab);

            Skill skill = battleCharacter.character.skills[skillIndex];

            // SetParent keeps world scale by default, so the scale is reset to one afterwards.
            child.transform.SetParent(skillContainer);
            child.transform.localScale = Vector3.one;

            TeamPanelSkill skillInfo = child.GetComponent<TeamPanelSkill>();
            skillInfo.Setup(skill);
            teamPanelSkills.Add(skillInfo);

            ContextualTooltip tooltip = skillInfo.description.gameObject.GetComponent<ContextualTooltip>();
            tooltip.Setup(skill);

            // This tooltip likes to be on top of the UI, and the dialog closes without notification (goes back three steps, doesn't trigger pointer button up messages)
            // Keep track of the rect we want it to be parented to for the content in/out RT layout requirements
            tooltip.m_ParentRect = skillInfoPopup.GetComponent<RectTransform>();
        }
    }

    #endregion

    #region Overrides

    void Awake()
    {
        // Hides the panel unless SetupPanel has already run.
        if (!initialized)
        {
            gameObject.SetActive(false);
        }

        skillInfoPopup.SetActive(false);
    }

    enum AnimationState
    {
        Selected,
        MoreInfo,
        Small
    }

    #endregion
}
