using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The status bar of a battle character: one entry per visible effect (its name and the turns it has
/// left); effects a cleanse would remove can be marked. A press opens the status effects help.
/// </summary>
public class DMStatusBar : MonoBehaviour
{
    public StatusEffectsHelpPopup helpPopup;

    private List<Effect> m_PotentialCleanse = new List<Effect>();
    private List<GameObject> m_Entries = new List<GameObject>();

    public void SetBattleCharacter(BattleCharacter battleCharacter)
    {
        ClearPotentialCleanse();
        foreach (GameObject entry in m_Entries)
        {
            Destroy(entry);
        }
        m_Entries.Clear();
        foreach (Effect effect in battleCharacter.character.GetAllEffects(true))
        {
            if (effect.isVisible)
            {
                GameObject entry = new GameObject("Effect " + m_Entries.Count, typeof(RectTransform));
                entry.transform.SetParent(transform, false);
                entry.AddComponent<Text>().text = effect.tooltipTitle + (effect.isPermanent ? "" : " (" + effect.durationRemaining + ")");
                m_Entries.Add(entry);
            }
        }
    }

    public void DisplayPotentialCleanse(List<Effect> effects)
    {
        m_PotentialCleanse = new List<Effect>(effects);
    }

    public void ClearPotentialCleanse()
    {
        m_PotentialCleanse.Clear();
    }

    /// <summary>
    /// The bar's press: the status effects help, shown in full (its close fades it out).
    /// </summary>
    public void ShowHelp()
    {
        helpPopup.GetComponent<CanvasGroup>().alpha = 1f;
        helpPopup.gameObject.SetActive(true);
    }
}
