using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One skill button of the battle's skill panel: icon, usable state, silence/lock/cooldown icons
/// and turn count, click and long press.
/// </summary>
public class SkillButtonBehaviour : MonoBehaviour
{
    public SpriteSwapper mSprite;
    public UIDesaturater m_Desaturater;
    public GameObject mSkillUnuseablePanel;
    public GameObject mSilencedIcon;
    public GameObject mSkillLockedIcon;
    public GameObject mCooldownIcon;
    public GameObject mIconMask;
    public Text mTurnsUntilUseableText;
    public RectTransform mRectTransform;
    public bool interactable = true;

    private float m_PressDuration = 0.5f;
    private Vector3 m_PressedScale = Vector3.one;
    private System.Action m_OnClick;
    private System.Action m_OnLongPress;

    public void SetPressDuration(float duration)
    {
        m_PressDuration = duration;
    }

    public void SetPressedScale(Vector3 scale)
    {
        m_PressedScale = scale;
    }

    public void AddListener_onClick(System.Action listener)
    {
        m_OnClick += listener;
    }

    public void AddListener_onLongPress(System.Action listener)
    {
        m_OnLongPress += listener;
    }

    /// <summary>
    /// A press shorter than the press duration clicks, a longer one is a long press.
    /// </summary>
    public void Press(float heldSeconds)
    {
        if (heldSeconds >= m_PressDuration)
        {
            m_OnLongPress?.Invoke();
        }
        else
        {
            m_OnClick?.Invoke();
        }
    }
}
