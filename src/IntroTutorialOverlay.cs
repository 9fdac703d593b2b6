/*
 * The tutorial's overlay canvas: the black cover and its fades, the focus frame, the general
 * pointing arrow, the special-action pictures and prompts, and the buttons the tutorial waits on.
 * IntroTutorialManager drives all of it; the overlay itself keeps only the step's safe-zone flag,
 * the buttons a step allows, and whether the overlay button was pressed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IntroTutorialOverlay : MonoBehaviour
{
    [Header("Cover")]
    public Image blackCover;
    public Button overlayButton;
    public Button skipButton;
    public Transform m_FullscreenParent;
    public UITutorialLabel labelPrefab;

    [Header("Arrow")]
    public GameObject arrowParent;
    public RectTransform arrowGeneral;
    public RectTransform arrowGeneralTextBox;
    public Text arrowGeneralText;

    [Header("Focus")]
    [SerializeField] private RectTransform m_Focus;
    [SerializeField] private Text m_FocusText;

    [Header("Special actions")]
    public GameObject SelectEnemiesArrows;
    public GameObject tapToAttack;
    public GameObject specialActionKey;
    public GameObject specialActionKey2;
    public GameObject specialActionDefeatPotions;
    public GameObject specialActionPropertyWheel;
    public GameObject specialActionSlot4UnlockAnim;
    public RectTransform specialActionPropertyDialog;
    [SerializeField] private GameObject m_PropertyDialogStrong;
    [SerializeField] private GameObject m_PropertyDialogWeak;

    [Header("Prompts")]
    public RectTransform zoopTapToAttack;
    public RectTransform zoopUseAoe;
    public Text zoopUseAoeTextHead;
    public Text zoopUseAoeTextBody;
    public RectTransform zoopDefeatPotions;

    /// <summary>
    /// Set by the overlay button; the tutorial clears it before each wait.
    /// </summary>
    [HideInInspector] public bool overlayButtonPressed;

    private bool m_UseSafeZone;
    /// <summary>
    /// The buttons the current step requires, or null when none is required.
    /// </summary>
    private UITutorialType[] m_AllowedButtons;

    private void Awake()
    {
        overlayButton.onClick.AddListener(OnOverlayButtonPressed);
    }

    private void OnOverlayButtonPressed()
    {
        overlayButtonPressed = true;
    }

    public void SetUseSafeZone(bool useSafeZone)
    {
        m_UseSafeZone = useSafeZone;
    }

    public void SetAllowedButtons(UITutorialType[] allowedButtons)
    {
        m_AllowedButtons = allowedButtons;
        ApplyAllowedButtons();
    }

    public void ClearUITutorialRequiredTarget()
    {
        m_AllowedButtons = null;
        ApplyAllowedButtons();
    }

    private void LateUpdate()
    {
        if (m_AllowedButtons != null)
        {
            ApplyAllowedButtons();
        }
    }

    /// <summary>
    /// While a step names its buttons, the overlay lets presses through to those alone: every other tutorial
    /// controlled button is refused; once cleared, each takes its tutorial state again.
    /// </summary>
    private void ApplyAllowedButtons()
    {
        foreach (UITutorialStateHandler handler in FindObjectsOfType<UITutorialStateHandler>())
        {
            bool allowed = m_AllowedButtons == null || System.Array.IndexOf(m_AllowedButtons, handler.MyUIType) >= 0;
            handler.SetInteractableState(allowed && Singleton<UITutorialStateManager>.Instance.IsEnabled(handler.MyUIType));
        }
    }

    /// <summary>
    /// Makes the cover opaque black; whether it is shown is left to the caller.
    /// </summary>
    public void SetOverlayBlack()
    {
        blackCover.color = new Color(0f, 0f, 0f, 1f);
    }

    /// <summary>
    /// Fades the cover's alpha linearly to alpha over duration seconds of game time.
    /// </summary>
    public IEnumerator FadeOverlay(float alpha, float duration)
    {
        Color color = blackCover.color;
        float start = color.a;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            color.a = Mathf.Lerp(start, alpha, Mathf.Clamp01(elapsed / duration));
            blackCover.color = color;
            yield return null;
        }
        color.a = alpha;
        blackCover.color = color;
    }

    public void Focus(Vector2 anchoredPosition, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector3 scale, string text = null)
    {
        m_Focus.anchorMin = anchorMin;
        m_Focus.anchorMax = anchorMax;
        m_Focus.pivot = pivot;
        m_Focus.anchoredPosition = anchoredPosition;
        m_Focus.localScale = scale;
        m_Focus.gameObject.SetActive(true);
        if (m_FocusText != null)
        {
            m_FocusText.gameObject.SetActive(!string.IsNullOrEmpty(text));
            m_FocusText.text = text;
        }
    }

    public void HideFocus()
    {
        m_Focus.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the property dialog with its strong or weak page; both false hides it.
    /// </summary>
    public void ShowSpecialActionPropertyDialog(bool strong, bool weak)
    {
        specialActionPropertyDialog.gameObject.SetActive(strong || weak);
        if (m_PropertyDialogStrong != null)
        {
            m_PropertyDialogStrong.SetActive(strong);
        }
        if (m_PropertyDialogWeak != null)
        {
            m_PropertyDialogWeak.SetActive(weak);
        }
    }
}
