using UnityEngine;

/// <summary>
/// Opens the generic popups, such as the top banner.
/// </summary>
public class GenericPopupController : Singleton<GenericPopupController>
{
    public TopBannerPopUp m_TopBanner;

    /// <summary>
    /// Shows the top banner; autoHide false keeps it up until it is closed.
    /// </summary>
    public void InitializeTopBanner(string header, string title, string subtitle, string description, TopBannerPopUp.PopUpType type, Sprite icon, bool autoHide)
    {
        m_TopBanner.Setup(header, title, subtitle, description, type, icon);
        if (autoHide)
        {
            StartCoroutine(HideAfter(AUTO_HIDE_SECONDS));
        }
    }

    private const float AUTO_HIDE_SECONDS = 3f;

    private System.Collections.IEnumerator HideAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        ZoopAnimation.StartZoop(m_TopBanner.gameObject, false);
    }
}
