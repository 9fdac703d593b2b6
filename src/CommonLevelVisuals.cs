using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level badge shown with a hero during the level-up popup.
/// </summary>
public class CommonLevelVisuals : MonoBehaviour
{
    public static CommonLevelVisuals Instance { get; private set; }

    public Text m_LevelText;
    public Image m_ExpFill;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Shows the level and how far the total experience is into it.
    /// </summary>
    public void SetLevel(Character character, int level, int totalExp)
    {
        m_LevelText.text = level.ToString();
        int toNext = GSLevelExperience.toNext(level, character.rarity);
        m_ExpFill.fillAmount = toNext > 0 ? Mathf.Clamp01((float)(totalExp - GSLevelExperience.total(level, character.rarity)) / toNext) : 1f;
    }
}
