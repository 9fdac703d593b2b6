using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Greys out the graphics under its object (a disabled button) by turning their colours to grey
/// and back.
/// </summary>
public class UIDesaturater : MonoBehaviour
{
    private bool m_Greyscaled;
    private Graphic[] m_Graphics;
    private Color[] m_Colors;


    public void SetGreyscaled(bool greyscaled)
    {
        if (greyscaled == m_Greyscaled)
        {
            return;
        }
        m_Greyscaled = greyscaled;
        if (greyscaled)
        {
            m_Graphics = GetComponentsInChildren<Graphic>(true);
            m_Colors = new Color[m_Graphics.Length];
            for (int i = 0; i < m_Graphics.Length; i++)
            {
                Color color = m_Graphics[i].color;
                m_Colors[i] = color;
                float grey = color.r * 0.3f + color.g * 0.59f + color.b * 0.11f;
                m_Graphics[i].color = new Color(grey, grey, grey, color.a);
            }
        }
        else if (m_Graphics != null)
        {
            for (int i = 0; i < m_Graphics.Length; i++)
            {
                if (m_Graphics[i] != null)
                {
                    m_Graphics[i].color = m_Colors[i];
                }
            }
        }
    }

    /// <summary>
    /// Greys the object out (adding a UIDesaturater when it has none) or restores it.
    /// </summary>
    public static void SetDesaturated(GameObject gameObject, bool desaturated)
    {
        UIDesaturater desaturater = gameObject.GetComponent<UIDesaturater>();
        if (desaturater == null)
        {
            desaturater = gameObject.AddComponent<UIDesaturater>();
        }
        desaturater.SetGreyscaled(desaturated);
    }
}
