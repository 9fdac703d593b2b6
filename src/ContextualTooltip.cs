using UnityEngine;

/// <summary>
/// A tooltip on a skill's description that opens with the skill's full text; m_ParentRect is the
/// rect it is laid out in.
/// </summary>
public class ContextualTooltip : MonoBehaviour
{
    public RectTransform m_ParentRect;

    private Skill m_Skill;

    public void Setup(Skill skill)
    {
        m_Skill = skill;
    }
}
