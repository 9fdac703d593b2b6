/*
 * Shows up to four skill buttons for a list of skills, greys out and labels the ones that can't be
 * used, and tracks which slot is selected. init fills the buttons and then raises onSkillSelected
 * for the first skill whose cooldown is over. Awake subscribes selectSkill to that event and wires
 * each button's click to raise it, and each long press to open that slot's tooltips. selectSkill
 * rebuilds the selection indicator only when the index changes; setSkillSelected parents a fresh
 * indicator under the chosen button and opens its tooltips.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System;

public class SkillSelectionPanelBehaviour : MonoBehaviour
{
    public string mSilenceTooltipID;
    public string mSkillLockTooltipID;
    public string mCooldownTooltipID;
    public Tooltip mUnuseableSkillTooltip = null;
    public Tooltip mSkillInfoTooltip = null;

    public float mTooltipDisplayDuration = 5.0f;

    /// <summary>
    /// Fixed slots: init hides any slot beyond the skill count, and skills beyond the last slot get
    /// no button.
    /// </summary>
    public SkillButtonBehaviour[] mSkillButtons = new SkillButtonBehaviour[4];
    public GameObject mSelectionIndicatorPrefab = null;

    public float mPressDuration = 0.2f;
    public Vector3 mPressedScale = Vector3.one;

    private List<Skill> mSkillData = null;
    private int mSelectedIndex = 0;

    public SelectedSkillBehaviour mSelectionIndicator = null;

    /// <summary>
    /// Set by any user-initiated selection; nothing in this class clears it.
    /// </summary>
    public bool tutorialSkillSelected = false;

    /// <summary>
    /// Counts as user-initiated, so it also sets tutorialSkillSelected through selectSkill.
    /// </summary>
    public void buttonPressed(int buttonID)
    {
        Debug.Log("button pressed");
        if (onSkillSelected != null)
        {
            onSkillSelected(buttonID, true);
        }
    }

    public void hide()
    {
        this.gameObject.SetActive(false);
    }

    public void SetAlpha(float alpha)
    {
        GetComponent<CanvasGroup>().alpha = alpha;
        // Both tooltips must be assigned, or this throws after the panel's own alpha is set.
        mUnuseableSkillTooltip.m_MainPanel.m_Fade.SetAlpha(alpha);
        mSkillInfoTooltip.m_MainPanel.m_Fade.SetAlpha(alpha);
    }

    public void init(List<Skill> data)
    {
        this.gameObject.SetActive(true);
        // Reset to -1 so the auto-selection below always differs from it, and the indicator and
        // tooltip are rebuilt even when the same slot as last time is chosen. The old indicator
        // goes, so none is left when no slot is chosen.
        mSelectedIndex = -1;
        if (mSelectionIndicator != null)
        {
            Destroy(mSelectionIndicator.gameObject);
        }

        mSkillData = data;

        int i = 0;
        for (i = 0; i < mSkillButtons.Length; i++)
        {
            // With two skills, slots 2 and 3 are hidden and slots 0 and 1 are filled.
            if (i >= mSkillData.Count)
            {
                //disable buttons we don't have info for
                mSkillButtons[i].gameObject.SetActive(false);
            }
            else
            {
                //set the sprite and enable the button
                mSkillButtons[i].mSprite.SetSprite(mSkillData[i].img);
                mSkillButtons[i].gameObject.SetActive(true);

                mSkillButtons[i].interactable = mSkillData[i].IsUseable();
                mSkillButtons[i].m_Desaturater.SetGreyscaled(!mSkillData[i].IsUseable());

                mSkillButtons[i].mSkillUnuseablePanel.SetActive(!mSkillData[i].IsUseable());
                mSkillButtons[i].mSilencedIcon.SetActive(mSkillData[i].IsSilenced());
                // Icons follow the priority silence, then lock, then cooldown, so at most one of
                // the three shows.
                mSkillButtons[i].mSkillLockedIcon.SetActive(!mSkillData[i].IsSilenced() && mSkillData[i].IsLocked());
                mSkillButtons[i].mCooldownIcon.SetActive(!mSkillData[i].IsSilenced() && !mSkillData[i].IsLocked() && mSkillData[i].IsOnCooldown());

                mSkillButtons[i].mTurnsUntilUseableText.gameObject.SetActive(!mSkillData[i].IsUseable());

                // The counter text uses the same priority; a skill silenced for 2 turns with a
                // cooldown of 3 shows "2".
                if (mSkillData[i].silenceDurationRemaining > 0)
                {
                    mSkillButtons[i].mTurnsUntilUseableText.text = mSkillData[i].silenceDurationRemaining.ToString();
                }
                else if (mSkillData[i].lockDurationRemaining > 0)
                {
                    mSkillButtons[i].mTurnsUntilUseableText.text = mSkillData[i].lockDurationRemaining.ToString();
                }
                else if (mSkillData[i].currentCooldown > 0)
                {
                    mSkillButtons[i].mTurnsUntilUseableText.text = mSkillData[i].currentCooldown.ToString();
                }
            }
        }

        // Only the cooldown is checked, so a silenced or locked skill can still be auto-selected.
        // The call passes false, which leaves the tutorial flag alone. If no skill qualifies,
        // mSelectedIndex stays -1.
        if (onSkillSelected != null && mSkillData.Count > 0)
        {
            for (int j = 0; j < mSkillData.Count; j++)
            {
                if (mSkillData[j] != null
                    && mSkillData[j].currentCooldown <= 0)
                {
                    onSkillSelected(j, false);
                    break;
                }
            }
        }
    }

    public delegate void skillSelected(int skillId, bool userInitiated);
    public event skillSelected onSkillSelected;

    private void Awake()
    {
        // Makes the panel a listener of its own event, so every raise from clicks, buttonPressed
        // or init runs selectSkill. This is also why the click handlers below can raise it without
        // a null check.
        onSkillSelected += selectSkill;

        //set up the button press and long press events since we want to do a few extra thing in a few of them like an animation
        for (var i = 0; i < mSkillButtons.Length; i++)
        {
            // Copies the loop index so each closure keeps its own slot; capturing i itself would
            // give every handler the final value, 4.
            var skillIndex = i;
            var skillButton = mSkillButtons[i];

            skillButton.SetPressDuration(mPressDuration);
            skillButton.SetPressedScale(mPressedScale);

            skillButton.AddListener_onClick(delegate()
            {
                onSkillSelected(skillIndex, true);
            });

            skillButton.AddListener_onLongPress(delegate()
            {
                showTooltip(skillIndex);
            });
        }
    }

    private void selectSkill(int skillIndex, bool userInitiated)
    {
        // Choosing the current slot again neither rebuilds the indicator nor reopens the tooltips,
        // but a user choice still sets the tutorial flag.
        if (mSelectedIndex != skillIndex)
        {
            mSelectedIndex = skillIndex;
            setSkillSelected(userInitiated);
        }

        if (userInitiated)
        {
            tutorialSkillSelected = true;
        }
    }

    private void setSkillSelected(bool userInitiated)
    {
        if (mSelectionIndicator != null)
        {
            Destroy(mSelectionIndicator.gameObject);
        }

        // An index past the last button, from a list longer than the button array, gets no
        // indicator and no tooltip.
        if (mSelectionIndicatorPrefab != null && mSelectedIndex < mSkillButtons.Length)
        {
            mSelectionIndicator = GameObject.Instantiate(mSelectionIndicatorPrefab).GetComponent<SelectedSkillBehaviour>();
            mSelectionIndicator.mRectTransform.SetParent(mSkillButtons[mSelectedIndex].mRectTransform, false);
            // Sibling index 0 draws the indicator behind the button's other children.
            mSelectionIndicator.mRectTransform.SetSiblingIndex(0);

            // Runs on every change of selection, including the automatic one from init.
            if (!IntroTutorialManager.hideAutoSkillDescription)
            {
                showTooltip(mSelectedIndex);
            }
        }
    }

    private void showTooltip(int skillIndex)
    {
        // Uses the same silence, lock, cooldown priority as init. A usable skill closes the
        // warning tooltip, while the info tooltip opens in every case.
        if (mSkillData[skillIndex].silenceDurationRemaining > 0)
        {
            mUnuseableSkillTooltip.OpenTooltip(mSilenceTooltipID, mTooltipDisplayDuration);
        }
        else if (mSkillData[skillIndex].lockDurationRemaining > 0)
        {
            mUnuseableSkillTooltip.OpenTooltip(mSkillLockTooltipID, mTooltipDisplayDuration);
        }
        else if (mSkillData[skillIndex].currentCooldown > 0)
        {
            mUnuseableSkillTooltip.OpenTooltip(mCooldownTooltipID, mTooltipDisplayDuration);
        }
        else
        {
            mUnuseableSkillTooltip.CloseTooltip();
        }

        mSkillInfoTooltip.OpenTooltip(mSkillData[skillIndex].GenerateTooltip(), mTooltipDisplayDuration);
    }

    public void dismissTooltip()
    {
        mUnuseableSkillTooltip.CloseTooltip();
        mSkillInfoTooltip.CloseTooltip();
    }
}
