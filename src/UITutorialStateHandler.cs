/*
 * Sits on an interface part that tutorials control. While enabled it is checked in with
 * UITutorialStateManager under its UITutorialType, takes the manager's current enabled and glowing
 * state, and is told of later changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITutorialStateHandler : MonoBehaviour
{
    [SerializeField] private UITutorialType m_UIType;
    /// <summary>
    /// Shown while the type is glowing; may be left unset.
    /// </summary>
    [SerializeField] private GameObject m_Glow;

    private bool m_CheckedIn;

    public UITutorialType MyUIType
    {
        get { return m_UIType; }
    }

    private void OnEnable()
    {
        CheckIn();
    }

    private void OnDisable()
    {
        CheckOut();
    }

    /// <summary>
    /// Moves the handler to another type and applies that type's state at once.
    /// </summary>
    public void SetUIType(UITutorialType uiType)
    {
        bool wasCheckedIn = m_CheckedIn;
        CheckOut();
        m_UIType = uiType;
        if (wasCheckedIn)
        {
            CheckIn();
        }
    }

    public void SetInteractableState(bool interactable)
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.interactable = interactable;
        }
    }

    public void SetGlowing(bool glowing)
    {
        if (m_Glow != null)
        {
            m_Glow.SetActive(glowing);
        }
    }

    private void CheckIn()
    {
        UITutorialStateManager manager = Singleton<UITutorialStateManager>.Instance;
        if (manager == null)
        {
            return;
        }
        manager.CheckIn(this);
        m_CheckedIn = true;
        SetInteractableState(manager.IsEnabled(m_UIType));
        SetGlowing(manager.IsGlowing(m_UIType));
    }

    private void CheckOut()
    {
        if (!m_CheckedIn)
        {
            return;
        }
        m_CheckedIn = false;
        UITutorialStateManager manager = Singleton<UITutorialStateManager>.Instance;
        if (manager != null)
        {
            manager.CheckOut(this);
        }
    }
}
