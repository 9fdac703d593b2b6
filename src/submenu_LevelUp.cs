/*
 * Plays one hero's level-up sequence as a chain of timed coroutine steps. ShowLevelUp activates
 * the panel, which makes OnEnable record the anchored position of every sliding element, and then
 * starts LevelUpAnimation. That coroutine fills the texts and stat rows and enlarges the hero
 * model. It waits until ButtonOkay sets okayClicked, shrinks the model, slides the banners in
 * through MoveRectTransform, raises each stat row, slides everything out and shows a top banner.
 * OnDisable stops the tick sound and puts sliding elements back at their recorded positions, so
 * the next showing starts from the layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

// This script handles the behavior of the Level Up submenu.
// It animates the level up banners and items that enter and exit the submenu
// Then the old stats from the hero's level before level up will count up to the character's new current stats
public class submenu_LevelUp : GameMenu, IGameMenu {
    #region Member Vars

    [SerializeField] private List<RectTransform> toSlideLeft;
    [SerializeField] private List<RectTransform> toSlideRight;
    [SerializeField] private List<RectTransform> toSlideDown;
    [SerializeField] private List<Image> toFadeOut;
    [SerializeField] private Text title;
    [SerializeField] private Text heroNameText;
    [SerializeField] private Text heroClassText;
    [SerializeField] private listItem_LevelUpStat hp;
    [SerializeField] private listItem_LevelUpStat attack;
    [SerializeField] private listItem_LevelUpStat defense;
    [SerializeField] private listItem_LevelUpStat skill;
    [SerializeField] private listItem_LevelUpStat speed;
    [SerializeField] private listItem_LevelUpStat power;

    /// <summary>
    /// Anchored positions recorded on enable for all three slide lists, keyed by transform. The
    /// slide targets read their y values from here, and OnDisable uses it for restoring.
    /// </summary>
    private Dictionary<RectTransform, Vector2> originalPositions;
    /// <summary>
    /// Reset by ShowLevelUp and set by ButtonOkay; LevelUpAnimation blocks on it before shrinking
    /// the model.
    /// </summary>
    private bool okayClicked;
    private int startingTotalExp;
    private int endingTotalExp;

    /// <summary>
    /// Handle of the tick sound started while waiting for Okay. It is kept so OnDisable can stop
    /// it, and it is cleared there so a second disable does nothing.
    /// </summary>
    private PlaySoundResult m_levelUpTickSound;

    #endregion

    #region Unity Methods

    protected override void OnEnable() {
        base.OnEnable();
        originalPositions = new Dictionary<RectTransform, Vector2>();
        foreach (var list in new List<List<RectTransform>> {toSlideLeft, toSlideRight, toSlideDown}) {
            foreach (var rt in list) originalPositions[rt] = rt.anchoredPosition;
        }
    }

    protected override void OnDisable() {
        if (m_levelUpTickSound != null) {
            Singleton<AudioManager>.Instance.StopSound(m_levelUpTickSound, 0.1f);
            m_levelUpTickSound = null;
        }

        if (originalPositions != null) {
            foreach (var list in new List<List<RectTransform>> {toSlideLeft, toSlideRight, toSlideDown}) {
                // Undoes the off-screen positions that the slide-out leaves behind.
                foreach (var rt in list) rt.anchoredPosition = originalPositions[rt];
            }
        }

        base.OnDisable();
    }

    #endregion

    #region Public Methods

    public void ShowLevelUp(Character character,
        GameObject model,
        int startingTotalExp,
        int endingTotalExp) {
        // Activation has to come first, because StartCoroutine needs an active GameObject and
        // enabling runs OnEnable to record positions before anything moves.
        gameObject.SetActive(true);
        this.startingTotalExp = startingTotalExp;
        this.endingTotalExp = endingTotalExp;
        StartCoroutine(LevelUpAnimation(character, model));
        // Resetting the flag after StartCoroutine is still in time: the coroutine first yields a
        // frame and reaches WaitUntil only later.
        okayClicked = false;
    }

    public void ButtonOkay() {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        okayClicked = true;
    }

    public void ChangeTopConfig() {
        if (VillageManager.Instance != null) {
          VillageManager.Instance.SetTopVisible(false,
            true,
            true,
            true,
            true,
            true,
            true,
            false,
            false,
            false,
            ReadoutEvent.ReadoutCategory.defaulted);
        }
    }

    #endregion

    #region Private Methods

    private IEnumerator LevelUpAnimation(Character character, GameObject model) {
        // Wait for next frame so that the vertical layout group has time to calculate the layout to be set properly
        yield return null;
        yield return null;
        
        title.text = I2.Loc.ScriptLocalization.Get("EXPERIENCE_LEVEL_UP");
        heroNameText.text =
            "<b>" + CharacterDetailMenu.GetName(character.id) + "</b> (" + I2.Loc.ScriptLocalization.Get("POWER_RANK_NAME") +
            " " + character.rank + ")";
        heroClassText.text = "<b>" + I2.Loc.ScriptLocalization.Get("HEROES_LEVEL_NAME") + " " + character.level + "</b> " +
                             I2.Loc.ScriptLocalization.Get("EXPERIENCE_CLASS_NAME") + " " + ClassDataLoader.Load()
                                 .Get(character.classID)
                                 .getClassName();

        // Each row gets a derived starting value plus the current one. A stat starts at its value
        // minus the level, so maxHP 120 at level 5 goes from 115 to 120. Power subtracts level ×
        // 70, so displayPower 900 at level 5 starts from 550.
        hp.SetStatAmount(character.maxHP - character.level, character.maxHP);
        attack.SetStatAmount(character.attackPower - character.level, character.attackPower);
        defense.SetStatAmount(character.Defense - character.level, character.Defense);
        skill.SetStatAmount(character.skillPower - character.level, character.skillPower);
        speed.SetStatAmount(character.Speed - character.level, character.Speed);
        power.SetStatAmount(character.displayPower - character.level * 70, character.displayPower);

        int startingLevel = character.level;
        
        if (CommonLevelVisuals.Instance != null)
            CommonLevelVisuals.Instance.SetLevel(character, startingLevel, startingTotalExp);

        const float modelExpandDuration = 0.5f;

        // Wait for the hero model to enlarge
        var modelStartScale = model.transform.localScale;
        // The model grows to 1.5 times its scale over half of modelExpandDuration (0.25 s).
        // LerpUnclamped does not clamp eased values above 1, so the curve's 1.43 control point can
        // carry the scale past the target.
        var modelHighScale = modelStartScale * 1.5f;

        Func<float, float> easeOutBack = t => GameUtil.CubicBezier(t, 0.19f, 1.43f, 0.63f, 0.95f);
        yield return Util.DoForDuration(modelExpandDuration / 2.0f, t => {
            model.transform.localScale = Vector3.LerpUnclamped(modelStartScale, modelHighScale, easeOutBack(t));
        });

        model.GetComponent<Animator>().SetBool("levelUp", true);

        // Wait for button press
        var originalColors = new Dictionary<Image, Color>();
        var fadedColors = new Dictionary<Image, Color>();
        toFadeOut.ForEach(x => originalColors[x] = x.color);
        toFadeOut.ForEach(x => fadedColors[x] = new Color(x.color.r, x.color.g, x.color.b, 0.0f));
        // Started without being yielded, so each image's 0.25 s fade to zero alpha overlaps the
        // sound and the wait for Okay. Only alpha changes; RGB is kept.
        StartCoroutine(Util.DoForDuration(modelExpandDuration / 2.0f, t => {
            toFadeOut.ForEach(x => x.color = Color.Lerp(originalColors[x], fadedColors[x], t));
        }));

        m_levelUpTickSound = Singleton<AudioManager>.Instance.PlaySound("UI_Level_Up_Tic");

        yield return new WaitUntil(() => okayClicked);

        // Square-root easing moves fast at first and slows near the end; t = 0.25 already gives
        // 0.5.
        var easeOut = (Func<float, float>) ((t) => Mathf.Pow(t, 0.5f));

        yield return Util.DoForDuration(modelExpandDuration / 2.0f, t => {
            model.transform.localScale = Vector3.LerpUnclamped(modelHighScale, modelStartScale, easeOut(t));
        });

        yield return Util.DoForDuration(modelExpandDuration / 2.0f, t => {
            toFadeOut.ForEach(x => x.color = Color.Lerp(fadedColors[x], originalColors[x], t));
        });

        // Now that the model is gone, bring in the banners and stat pieces
        var playHeight = Screen.height;
        var playWidth = Screen.width;

        const float itemSlideDuration = 0.5f;

        // First, the banners
        foreach (var rt in toSlideLeft) {
            // Entry targets keep the recorded y. toSlideLeft goes to x = playWidth + its screen
            // left edge, so width 1080 with xMin 40 gives 1120, while toSlideRight goes to minus
            // its screen right edge.
            StartCoroutine(MoveRectTransform(rt, new Vector3(playWidth + Util.ScreenRectForRectTransform(rt).xMin,
                originalPositions[rt].y), itemSlideDuration, easeOut));
        }

        foreach (var rt in toSlideRight) {
            StartCoroutine(MoveRectTransform(rt, new Vector3(-Util.ScreenRectForRectTransform(rt).xMax,
                originalPositions[rt].y), itemSlideDuration, easeOut));
        }

        foreach (var rt in toSlideDown) {
            // x stays at its current value, and y becomes minus the gap between the element's
            // screen top and the screen height. A height of 1920 with yMax 400 gives −1520.
            StartCoroutine(MoveRectTransform(rt, new Vector3(rt.anchoredPosition.x,
                -(playHeight - Util.ScreenRectForRectTransform(rt).yMax)), itemSlideDuration, easeOut));
        }

        // About 0.17 s, so the stat rows start updating while the banners are still sliding.
        yield return new WaitForSeconds(itemSlideDuration / 3);

        // Now the stats
        foreach (var (stat, amount) in new[] {(hp, character.maxHP), (attack, character.attackPower), (defense, character.Defense), (skill, character.skillPower), (speed, character.Speed), (power, character.displayPower)}) {
            stat.SetStatAmount(amount);
            yield return new WaitForSeconds(0.2f);
        }

        // Animate them off the screen
        foreach (var rt in toSlideRight) {
            StartCoroutine(MoveRectTransform(rt, new Vector3(playWidth + Util.ScreenRectForRectTransform(rt).xMin,
                originalPositions[rt].y), itemSlideDuration, easeOut));
        }

        foreach (var rt in toSlideLeft) {
            StartCoroutine(MoveRectTransform(rt, new Vector3(-Util.ScreenRectForRectTransform(rt).xMax,
                originalPositions[rt].y), itemSlideDuration, easeOut));
        }

        foreach (var rt in toSlideDown) {
            StartCoroutine(MoveRectTransform(rt, new Vector3(rt.anchoredPosition.x,
                -(playHeight - Util.ScreenRectForRectTransform(rt).yMax)), itemSlideDuration, easeOut));
        }

        // Waits for the whole slide-out before the popup. The panel is not deactivated here.
        yield return new WaitForSeconds(itemSlideDuration);
        
        Singleton<GenericPopupController>.Instance.InitializeTopBanner(I2.Loc.ScriptLocalization.Get("PANEL_RECEIVED"),
            I2.Loc.ScriptLocalization.Get("MINOR_ASSIGNMENT_COMPLETE"),
            I2.Loc.ScriptLocalization.Get("LEVEL_UP_POP_UP_SUB_T_1"),
            I2.Loc.ScriptLocalization.Get("LEVEL_UP_POP_UP_DESC_T_1"),
            TopBannerPopUp.PopUpType.SUCCESSFUL_ASSIGNMENT,
            PVPManager.Instance.UnitEmoteDefeatSprite.packedSprite,
            false);
    }

    /// <summary>
    /// The start position is read when the coroutine begins, so an element animates from wherever
    /// it currently sits. timeFunc shapes the progress, and LerpUnclamped lets it overshoot.
    /// </summary>
    private IEnumerator MoveRectTransform(RectTransform rt, Vector3 endPos, float duration, Func<float, float> timeFunc) {
        var startPos = rt.anchoredPosition;

        yield return Util.DoForDuration(duration, t => {
            rt.anchoredPosition = Vector3.LerpUnclamped(startPos, endPos, timeFunc(t));
        });
    }

    #endregion
}
