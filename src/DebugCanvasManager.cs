using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The debug canvas: shows the latest debug lines on screen. Kept across scenes once initialized.
/// </summary>
public class DebugCanvasManager : MonoBehaviour
{
    private const int MAX_LINES = 20;

    public Text m_LogText;

    private readonly List<string> m_Lines = new List<string>();

    public void init()
    {
        D.dcm = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Log(string message)
    {
        m_Lines.Add(message);
        if (m_Lines.Count > MAX_LINES)
        {
            m_Lines.RemoveAt(0);
        }
        if (m_LogText != null)
        {
            m_LogText.text = string.Join("\n", m_Lines);
        }
    }
}
