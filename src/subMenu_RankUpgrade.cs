/*
 * Shows a hero's stats before and after a rank-up and counts each one up to its new value. Setup
 * reads the old stats by briefly lowering the character's rank by one, reads the new ones at the
 * restored rank, and fills the labels. Nothing moves until StartStatsAnim is called. Update then
 * raises every shown stat by one per 0.08-second step, with effects and sounds on every fifth
 * step. AnimDone switches the second column to the gains and starts the looping pulse once a step
 * passes in which no stat moved.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class subMenu_RankUpgrade : SubMenu
{
    [SerializeField]
    private Text txtStats_curMaxLevel = null;
    [SerializeField]
    private Text txtStats_curHP = null;
    [SerializeField]
    private Text txtStats_curAtt = null;
    [SerializeField]
    private Text txtStats_curDef = null;
    [SerializeField]
    private Text txtStats_curSkl = null;
    [SerializeField]
    private Text txtStats_curSpeed = null;
    [SerializeField]
    private Text txtStats_curPower = null;
    [SerializeField]
    private Text txtStats_nextMaxLevel = null;
    [SerializeField]
    private Text txtStats_nextHP = null;
    [SerializeField]
    private Text txtStats_nextAtt = null;
    [SerializeField]
    private Text txtStats_nextDef = null;
    [SerializeField]
    private Text txtStats_nextSkl = null;
    [SerializeField]
    private Text txtStats_nextSpeed = null;
    [SerializeField]
    private Text txtStats_nextPower = null;
    [SerializeField]
    private Text txtHeroName = null;
    [SerializeField]
    private Text txtHeroClass = null;
    [SerializeField]
	private SpriteSwapper rarityGemImage = null;
    [SerializeField]
    private RankStars starsCurrent = null;
    [SerializeField]
    private GameObject m_RankupStarAnim = null;
    [SerializeField]
    private Spine.Unity.SkeletonAnimation m_RankupSpine = null;
    [SerializeField]
    private UnityEngine.Vector2 m_EffectOffset = Vector2.zero;
    [SerializeField]
    private RarityBanner m_RarityBanner = null;

    private Character m_Character;

    /// <summary>
    /// Values shown in the current column. Update increments them toward the m_StatNew fields, so
    /// they hold the old stats only until the count-up finishes.
    /// </summary>
    private int m_StatCurrMaxLevel;
    private int m_StatCurrHP;
    private int m_StatCurrAtt;
    private int m_StatCurrDef;
    private int m_StatCurrSkl;
    private int m_StatCurrSpeed;
    private int m_StatCurrPower;

    /// <summary>
    /// Targets read at the post-rank-up rank; the count-up stops once every current value has
    /// reached its target.
    /// </summary>
    private int m_StatNewMaxLevel;
    private int m_StatNewHP;
    private int m_StatNewAtt;
    private int m_StatNewSkl;
    private int m_StatNewDef;
    private int m_StatNewSpeed;
    private int m_StatNewPower;

    /// <summary>
    /// New minus old for each stat, shown as "+N" by AnimDone; with HP going from 1200 to 1350,
    /// m_HpGain is 150.
    /// </summary>
    private int m_MaxLevelGain;
    private int m_HpGain;
    private int m_DamageGain;
    private int m_DefenseGain;
    private int m_SkillGain;
    private int m_SpeedGain;
    private int m_PowerGain;

    /// <summary>
    /// m_AnimTick adds up frame time until a 0.08 s step. m_FxTick counts steps up to 5 and is
    /// reset there, so effects and sounds come every fifth step, about every 0.4 s.
    /// </summary>
    private float m_AnimTick = 0f;
    private float m_FxTick = 0f;
    private bool m_AnimStarted = false;
    private const float c_AnimTickMax = 0.08f;
    private const float c_FxTickMax = 5f;

    /// <summary>
    /// Format string for the rarity gem sprite name; the rarity number fills the placeholder.
    /// </summary>
    private const string c_RarityGemName = "Gem_Big_0{0}";

    /// <summary>
    /// Expects the character already at its new rank. The rank is lowered by one only while the old
    /// stats are read and is then restored, so the character leaves with the rank it came in with.
    /// Call this before StartStatsAnim, since Update counts toward the values set here.
    /// </summary>
    public void Setup(Character character)
    {
        ResetDisplay();
        m_RankupStarAnim.SetActive(false);

        starsCurrent.SetStars(character.rank, -10);

        m_Character = character;
        
        character.rank = character.rank - 1;

        m_StatCurrMaxLevel = character.maxLevel;
        
        m_StatCurrHP = Mathf.RoundToInt(character.maxHP);
        
        m_StatCurrAtt = Mathf.RoundToInt(character.attackDamageBasic);

        // Defense is a fraction shown as a whole percent, so 0.25 is stored as 25 and displayed as
        // "25%".
        m_StatCurrDef = Mathf.RoundToInt(character.Defense * 100);

        m_StatCurrSkl = Mathf.RoundToInt(character.skillPower);

        m_StatCurrSpeed = Mathf.RoundToInt(character.speed);

        m_StatCurrPower = Mathf.RoundToInt(character.displayPower);

        // Restores the rank so the following reads give the post-rank-up stats.
        character.rank = character.rank + 1;

        m_StatNewMaxLevel = character.maxLevel;

        m_StatNewHP = Mathf.RoundToInt(character.maxHP);

        m_StatNewAtt = Mathf.RoundToInt(character.attackDamageBasic);

        m_StatNewDef = Mathf.RoundToInt(character.Defense * 100);

        m_StatNewSkl = Mathf.RoundToInt(character.skillPower);

        m_StatNewSpeed = Mathf.RoundToInt(character.speed);

        m_StatNewPower = Mathf.RoundToInt(character.displayPower);

        m_MaxLevelGain = m_StatNewMaxLevel - m_StatCurrMaxLevel;
        m_HpGain = Mathf.RoundToInt(m_StatNewHP - m_StatCurrHP);
        m_DamageGain = Mathf.RoundToInt(m_StatNewAtt - m_StatCurrAtt);
        m_DefenseGain = Mathf.RoundToInt(m_StatNewDef - m_StatCurrDef);
        m_SkillGain = Mathf.RoundToInt(m_StatNewSkl - m_StatCurrSkl);
        m_SpeedGain = Mathf.RoundToInt(m_StatNewSpeed - m_StatCurrSpeed);
        m_PowerGain = Mathf.RoundToInt(m_StatNewPower - m_StatCurrPower);

        // SPRITESWAP: Hero Rarity
        rarityGemImage.SetSprite(string.Format(c_RarityGemName, (character.isMaxRank ? (character.rarity + 1) : character.rarity)));
		
        // Only the current column is filled here; the second column stays empty from ResetDisplay
        // until AnimDone writes the gains.
        DisplayStats();

        txtHeroClass.text = character.localizedName.ToUpper();
        txtHeroName.text = character.localizedDisplayName.ToUpper();

        m_RarityBanner.Initialize(character);
    }

    /// <summary>
    /// Only sets the flag that Update checks; the count-up starts from the values left by Setup.
    /// </summary>
    public void StartStatsAnim()
    {
        m_AnimStarted = true;
    }

    /// <summary>
    /// Called from Update on the first step in which no stat moved. Every current value equals its
    /// target by then, and rereading them from the character, now at its new rank, leaves the shown
    /// numbers at the new stats.
    /// </summary>
    private void AnimDone()
    {
        txtStats_nextMaxLevel.text = "+" + m_MaxLevelGain;
        txtStats_nextHP.text = "+" + m_HpGain;
        txtStats_nextAtt.text = "+" + m_DamageGain;
        txtStats_nextSkl.text = "+" + m_SkillGain;
        txtStats_nextDef.text = "+" + m_DefenseGain + "%";
        txtStats_nextSpeed.text = "+" + m_SpeedGain;
        txtStats_nextPower.text = "+" + m_PowerGain;

        m_AnimStarted = false;

        m_StatCurrMaxLevel = m_Character.maxLevel;
        m_StatCurrHP = Mathf.RoundToInt(m_Character.maxHP);
        m_StatCurrAtt = Mathf.RoundToInt(m_Character.attackDamageBasic);
        m_StatCurrDef = Mathf.RoundToInt(m_Character.Defense * 100);
        m_StatCurrSkl = Mathf.RoundToInt(m_Character.skillPower);
        m_StatCurrSpeed = Mathf.RoundToInt(m_Character.speed);
        m_StatCurrPower = Mathf.RoundToInt(m_Character.displayPower);

        DisplayStats();

        //Animate Pulse of rankup sign after increase
        m_RankupSpine.loop = true;
        m_RankupSpine.AnimationName = "Pulse";
    }

    private void ResetDisplay()
    {
        txtStats_nextMaxLevel.text = string.Empty;
        txtStats_nextHP.text = string.Empty;
        txtStats_nextAtt.text = string.Empty;
        txtStats_nextSkl.text = string.Empty;
        txtStats_nextDef.text = string.Empty;
        txtStats_nextSpeed.text = string.Empty;
        txtStats_nextPower.text = string.Empty;

        txtStats_curMaxLevel.text = string.Empty;
        txtStats_curHP.text = string.Empty;
        txtStats_curAtt.text = string.Empty;
        txtStats_curSkl.text = string.Empty;
        txtStats_curDef.text = string.Empty;
        txtStats_curSpeed.text = string.Empty;
        txtStats_curPower.text = string.Empty;
    }

    /// <summary>
    /// Writes only the current column; Update calls it every step so the labels follow the
    /// incremented values.
    /// </summary>
    private void DisplayStats()
    {
        txtStats_curMaxLevel.text = string.Empty + m_StatCurrMaxLevel;
        txtStats_curHP.text = string.Empty + m_StatCurrHP;
        txtStats_curAtt.text = string.Empty + m_StatCurrAtt;
        txtStats_curSkl.text = string.Empty + m_StatCurrSkl;
        txtStats_curDef.text = string.Empty + m_StatCurrDef + "%";
        txtStats_curSpeed.text = string.Empty + m_StatCurrSpeed;
        txtStats_curPower.text = string.Empty + m_StatCurrPower;
    }
    
    void Update()
    {
        if (m_AnimStarted)
        {
            m_AnimTick += Time.deltaTime;

            // The timer is zeroed rather than reduced, so time past the threshold is dropped and
            // even a long frame yields a single step.
            if (m_AnimTick >= c_AnimTickMax)
            {
                m_FxTick++;

                m_AnimTick = 0;

                // Starts false on each step and is set by TryIncreaseNewStat when any stat moves,
                // so it ends up true while the count-up is still running.
                bool finAnim = false;                

                // Every stat moves by exactly one per step, so the largest gain sets the run
                // length: a gain of 150 takes 150 steps, about 12 seconds.
                if (TryIncreaseNewStat(ref m_StatCurrMaxLevel, ref m_StatNewMaxLevel, ref finAnim))
                {
                    if (m_FxTick >= c_FxTickMax)
                        VillageEffects.Get().InstantiateUIEffect(VillageEffects.EffectType.FX_Magic_YellowFlash_Small, txtStats_curMaxLevel.rectTransform, m_EffectOffset, c_FxTickMax);
                }

                if (TryIncreaseNewStat(ref m_StatCurrHP, ref m_StatNewHP, ref finAnim))
                {
                    if (m_FxTick >= c_FxTickMax)
                        VillageEffects.Get().InstantiateUIEffect(VillageEffects.EffectType.FX_Magic_YellowFlash_Small, txtStats_curHP.rectTransform, m_EffectOffset, c_FxTickMax);
                }
                
                if (TryIncreaseNewStat(ref m_StatCurrAtt, ref m_StatNewAtt, ref finAnim))
                {
                    if (m_FxTick >= c_FxTickMax)
                        VillageEffects.Get().InstantiateUIEffect(VillageEffects.EffectType.FX_Magic_YellowFlash_Small, txtStats_curAtt.rectTransform, m_EffectOffset, c_FxTickMax);
                }
                if (TryIncreaseNewStat(ref m_StatCurrSkl, ref m_StatNewSkl, ref finAnim))
                {
                    if (m_FxTick >= c_FxTickMax)
                        VillageEffects.Get().InstantiateUIEffect(VillageEffects.EffectType.FX_Magic_YellowFlash_Small, txtStats_curSkl.rectTransform, m_EffectOffset, c_FxTickMax);
                }

                if (TryIncreaseNewStat(ref m_StatCurrDef, ref m_StatNewDef, ref finAnim))
                {
                    if (m_FxTick >= c_FxTickMax)
                        VillageEffects.Get().InstantiateUIEffect(VillageEffects.EffectType.FX_Magic_YellowFlash_Small, txtStats_curDef.rectTransform, m_EffectOffset, c_FxTickMax);
                }
                if (TryIncreaseNewStat(ref m_StatCurrSpeed, ref m_StatNewSpeed, ref finAnim))
                {
                    if (m_FxTick >= c_FxTickMax)
                        VillageEffects.Get().InstantiateUIEffect(VillageEffects.EffectType.FX_Magic_YellowFlash_Small, txtStats_curSpeed.rectTransform, m_EffectOffset, c_FxTickMax);
                }

                if (TryIncreaseNewStat(ref m_StatCurrPower, ref m_StatNewPower, ref finAnim))
                {
                    if (m_FxTick >= c_FxTickMax)
                        VillageEffects.Get().InstantiateUIEffect(VillageEffects.EffectType.FX_Magic_YellowFlash_Small, txtStats_curPower.rectTransform, m_EffectOffset, c_FxTickMax);
                }

                // Reset only after all seven checks, so every stat that moved on this fifth step
                // gets its flash.
                if (m_FxTick >= c_FxTickMax)
                {
                    m_FxTick = 0;
                }

                DisplayStats();

                // AnimDone runs on the step after the last increment, since that is the first step
                // where finAnim stays false.
                if (!finAnim)
                {
                    AnimDone();
                }
                else if (m_FxTick == 0)
                {
                    // m_FxTick is zero here only right after the reset above, so the two sounds
                    // play every fifth step while stats are still rising.
                    Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_character_rankup_shine", false);
                    Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_character_rankup_pop", false);
                }
            }
        }
    }

    /// <summary>
    /// Raises i by one toward iNew and reports whether it moved. It never lowers i and never clears
    /// changed, so a stat whose target is below its current value stays put. The caller's flag
    /// therefore collects a move from any of the stats.
    /// </summary>
    private bool TryIncreaseNewStat(ref int i, ref int iNew, ref bool changed)
    {
        if (i < iNew)
        {
            i++;

            changed = true;

            return true;
        }

        return false;
    }
    
    public void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
        }
    }
}
