/*
 * Keeps one shared tooltip object, created on first Get. OpenTooltip sets the current GSTooltip
 * and a close time, and CloseTooltip clears both. Update calls CloseTooltip once the unscaled time
 * reaches that close time. A lookup by an unknown id logs an error and leaves the current tooltip
 * as it was.
 */
using UnityEngine;

/// <summary>
/// A tooltip panel that shows a GSTooltip (by id or given) for a while.
/// </summary>
public class Tooltip : MonoBehaviour
{
    private static Tooltip s_Instance;

    public TooltipPanel m_MainPanel;

    [System.NonSerialized]
    public GSTooltip currentTooltip;
    /// <summary>
    /// A negative value means no timed close, because Update only acts when this is zero or more.
    /// </summary>
    private float m_CloseTime = -1f;

    /// <summary>
    /// The shared tooltip of the menus.
    /// </summary>
    public static Tooltip Get()
    {
        if (s_Instance == null)
        {
            s_Instance = new GameObject("Tooltip").AddComponent<Tooltip>();
        }
        return s_Instance;
    }

    public void OpenTooltip(string tooltipID, float duration = 5f)
    {
        GSTooltip tooltip = GSStaticData<GSTooltip>.IDExists(tooltipID) ? GSStaticData<GSTooltip>.ByID(tooltipID) : null;
        if (tooltip == null)
        {
            Debug.LogError("Tooltip.OpenTooltip: No tooltip with id \"" + tooltipID + "\".");
            return;
        }
        OpenTooltip(tooltip, duration);
    }

    public void OpenTooltip(GSTooltip tooltip, float duration = 5f)
    {
        currentTooltip = tooltip;
        // Unscaled time keeps the countdown running while the time scale is slowed or paused; a
        // duration of zero or less leaves the tooltip open until CloseTooltip.
        m_CloseTime = duration > 0f ? Time.unscaledTime + duration : -1f;
        gameObject.SetActive(true);
    }

    public void CloseTooltip()
    {
        currentTooltip = null;
        m_CloseTime = -1f;
    }

    private void Update()
    {
        if (m_CloseTime >= 0f && Time.unscaledTime >= m_CloseTime)
        {
            CloseTooltip();
        }
    }

    public class TooltipPanel : MonoBehaviour
    {
        public TooltipFade m_Fade;
    }

    public class TooltipFade : MonoBehaviour
    {
        public CanvasGroup m_CanvasGroup;

        public void SetAlpha(float alpha)
        {
            if (m_CanvasGroup != null)
            {
                m_CanvasGroup.alpha = alpha;
            }
        }
    }
}
