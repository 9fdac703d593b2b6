/*
 * The hero collection with the selected hero's rank-up. rankupTutDone is set once a rank-up has
 * been done while the menu was opened for the tutorial.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class menu_HeroCollections : GameMenu
{
    public Button m_ButtonRankup;
    public bool rankupTutDone;
    [SerializeField] private Image m_WhiteFlash;

    private bool m_IsTutorial;
    private int m_SelectedUnitID;

    /// <summary>
    /// Opens the collection on the unit; isTutorial opens it for the rank-up tutorial.
    /// </summary>
    public void Setup(bool isTutorial, int unitID)
    {
        m_IsTutorial = isTutorial;
        m_SelectedUnitID = unitID;
        rankupTutDone = false;
    }

    /// <summary>
    /// Flashes the screen white and fades the flash out over half a second.
    /// </summary>
    public void StartWhiteFlash()
    {
        StartCoroutine(WhiteFlash());
    }

    private IEnumerator WhiteFlash()
    {
        const float duration = 0.5f;
        m_WhiteFlash.gameObject.SetActive(true);
        float elapsed = 0f;
        while (elapsed < duration)
        {
            m_WhiteFlash.color = new Color(1f, 1f, 1f, 1f - elapsed / duration);
            yield return null;
            elapsed += Time.deltaTime;
        }
        m_WhiteFlash.gameObject.SetActive(false);
    }
}
