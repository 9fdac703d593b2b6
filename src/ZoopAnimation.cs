using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Pops an object in (scale 0 to 1, then active) or out (scale 1 to 0, then inactive).
/// </summary>
public class ZoopAnimation : MonoBehaviour
{
    public float m_Duration = 0.2f;

    private bool m_Zooping;
    private Action m_OnDone;

    /// <summary>
    /// Zooms the object in or out, adding the animation to it when it has none.
    /// </summary>
    public static void StartZoop(GameObject target, bool zoomIn = true, Action onDone = null)
    {
        ZoopAnimation zoop = target.GetComponent<ZoopAnimation>();
        if (zoop == null)
        {
            zoop = target.AddComponent<ZoopAnimation>();
        }
        zoop.m_OnDone = onDone;
        zoop.ZoopEvent(zoomIn);
    }

    public void ZoopEvent(bool zoomIn = true)
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(Zoop(zoomIn));
    }

    public bool IsZooping()
    {
        return m_Zooping;
    }

    private IEnumerator Zoop(bool zoomIn)
    {
        m_Zooping = true;
        float elapsed = 0f;
        while (elapsed < m_Duration)
        {
            float t = elapsed / m_Duration;
            float scale = zoomIn ? t : 1f - t;
            transform.localScale = new Vector3(scale, scale, 1f);
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        transform.localScale = zoomIn ? Vector3.one : Vector3.zero;
        m_Zooping = false;
        if (!zoomIn)
        {
            gameObject.SetActive(false);
        }
        Action onDone = m_OnDone;
        m_OnDone = null;
        if (onDone != null)
        {
            onDone();
        }
    }
}
