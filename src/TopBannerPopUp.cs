using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A banner that drops in at the top of the screen with a title, texts and an icon.
/// </summary>
public class TopBannerPopUp : MonoBehaviour
{
    public enum PopUpType
    {
        SUCCESSFUL_ASSIGNMENT,
    }

    public Text m_Header;
    public Text m_Title;
    public Text m_Subtitle;
    public Text m_Description;
    public Image m_Icon;

    public void Setup(string header, string title, string subtitle, string description, PopUpType type, Sprite icon)
    {
        m_Header.text = header;
        m_Title.text = title;
        m_Subtitle.text = subtitle;
        m_Description.text = description;
        m_Icon.sprite = icon;
        gameObject.SetActive(true);
    }
}
