using UnityEngine.UI;

/// <summary>
/// Shows a news event: title, description and its two side texts. Opening it marks the news seen.
/// </summary>
public class menu_News : GameMenu
{
    public Text m_Title;
    public Text m_Desc;
    public Text m_RightText;
    public Text m_BottomText;

    private News m_News;

    public void Setup(News news)
    {
        m_News = news;
        LocUtil.LocalizeAndAssignText(m_Title, news.Title);
        LocUtil.LocalizeAndAssignText(m_Desc, news.Desc);
        LocUtil.LocalizeAndAssignText(m_RightText, news.rightText);
        LocUtil.LocalizeAndAssignText(m_BottomText, news.bottomText);
        news.MarkSeen();
    }
}
