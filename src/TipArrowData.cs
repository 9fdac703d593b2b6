/*
 * Where a tutorial step places the overlay's pointing arrow and its optional text box.
 */
using UnityEngine;

[System.Serializable]
public class TipArrowData
{
    public Vector2 arrowAnchorPos;
    public Vector2 arrowAnchorMin;
    public Vector2 arrowAnchorMax;
    public Vector2 arrowAnchorPivot;
    /// <summary>
    /// Localization key; an empty text hides the text box.
    /// </summary>
    public string arrowText;
    /// <summary>
    /// Left at its default (zero) the text box goes to its standard place above the arrow.
    /// </summary>
    public Vector2 arrowTextAnchoredPos;
}
