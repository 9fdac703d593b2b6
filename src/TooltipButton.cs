using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Opens a tooltip when tapped: one from the tooltip table by id, or a custom one built from
/// texts. OnClick listeners run on every tap; with m_JustCallback only they run.
/// </summary>
public class TooltipButton : MonoBehaviour, IPointerClickHandler
{
    public UnityEvent OnClick = new UnityEvent();

    /// <summary>
    /// When true, a tap only runs the OnClick listeners and opens no tooltip.
    /// </summary>
    public bool m_JustCallback;

    [SerializeField] private string m_TooltipID;

    private GSTooltip m_CustomTooltip;

    public void SetTooltip(string tooltipID)
    {
        m_TooltipID = tooltipID;
        m_CustomTooltip = null;
    }

    public void SetCustomTooltip(string headerText, string infoText)
    {
        SetCustomTooltipWithImage(headerText, infoText, null, null);
    }

    /// <summary>
    /// A custom tooltip with an image (sprite name) and, optionally, a hero whose token it shows.
    /// </summary>
    public void SetCustomTooltipWithImage(string headerText, string infoText, string image, string heroID = null)
    {
        m_TooltipID = null;
        m_CustomTooltip = new GSTooltip();
        m_CustomTooltip.localizedHeaderText = headerText;
        m_CustomTooltip.localizedInfoText = infoText;
        m_CustomTooltip.image = image;
        m_CustomTooltip.heroID = heroID;
    }

    public void SetCustomTooltipWithHeroToken(string headerText, string infoText, string heroID)
    {
        SetCustomTooltipWithImage(headerText, infoText, null, heroID);
    }

    /// <summary>
    /// Shows the item's name, description and image.
    /// </summary>
    public void GenerateFromItem(GSItem item)
    {
        if (item == null)
        {
            return;
        }
        SetCustomTooltipWithImage(item.localizedDisplayName, item.localizedDisplayDescription, item.img);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick.Invoke();
        if (m_JustCallback)
        {
            return;
        }

        if (m_CustomTooltip != null)
        {
            Tooltip.Get().OpenTooltip(m_CustomTooltip);
        }
        else if (!string.IsNullOrEmpty(m_TooltipID))
        {
            Tooltip.Get().OpenTooltip(m_TooltipID);
        }
    }
}
