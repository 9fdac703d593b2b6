/*
 * A text label shown over a tutorial prefab screen (see UITutorialLabel).
 */
using UnityEngine;

[System.Serializable]
public class TutorialLabelData
{
    /// <summary>
    /// Localization key of the label text.
    /// </summary>
    public string text;
    public Vector2 anchoredPosition;
    /// <summary>
    /// Seconds before the label appears.
    /// </summary>
    public float delay;
    /// <summary>
    /// Seconds the label stays once shown; 0 or less keeps it until the screen removes it.
    /// </summary>
    public float duration;
}
