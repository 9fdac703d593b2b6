using UnityEngine;

/// <summary>
/// The selection frame placed on the chosen skill button.
/// </summary>
public class SelectedSkillBehaviour : MonoBehaviour
{
    public RectTransform mRectTransform;
}
