using UnityEngine;

/// <summary>
/// Base of the village menus. A menu is shown by activating its object; closing it runs OnMenuClose
/// and then hides the object, or destroys it when the menu is set to be destroyed on close.
/// </summary>
public class GameMenu : MonoBehaviour
{
    [SerializeField]
    private bool m_DestroyOnClose = false;

    /// <summary>
    /// Menus kept alive are instantiated once and initialized when the village loads.
    /// </summary>
    public bool DestroyOnClose()
    {
        return m_DestroyOnClose;
    }

    public virtual void Initialize()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void Update()
    {
    }

    public virtual void CloseMenu()
    {
        if (VillageManager.Instance != null)
        {
            VillageManager.Instance.MenuClosed(this);
        }
        OnMenuClose();
        if (m_DestroyOnClose)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public virtual void OnMenuClose()
    {
    }

    public virtual void OnEnterVillage()
    {
    }

    /// <summary>
    /// Called after a resupply bought what the menu was missing, so it can refresh its counts.
    /// </summary>
    public virtual void UpdateAfterRessuply()
    {
    }
}
