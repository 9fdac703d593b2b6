using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flies currency icons across the screen, e.g. coins from a donated hero to the coin counter. Each
/// icon that lands calls the caller's callback once.
/// </summary>
public class WorldUINotificationManager : MonoBehaviour
{
    private static WorldUINotificationManager s_Instance;

    /// <summary>
    /// Seconds an icon takes to fly to its target.
    /// </summary>
    [SerializeField]
    private float m_FlightTime = 0.5f;

    /// <summary>
    /// Seconds between two icons of one explosion.
    /// </summary>
    [SerializeField]
    private float m_SpawnInterval = 0.05f;

    private List<GameObject> m_Icons = new List<GameObject>();

    /// <summary>
    /// The shared manager.
    /// </summary>
    public static WorldUINotificationManager Get()
    {
        if (s_Instance == null)
        {
            s_Instance = new GameObject("WorldUINotificationManager").AddComponent<WorldUINotificationManager>();
        }
        return s_Instance;
    }

    /// <summary>
    /// Spawns count icons showing sprite at from and flies them to target; onLanded is called as
    /// each one arrives.
    /// </summary>
    public void SpawnCurrencyExplosion(Transform from, RectTransform target, Sprite sprite, int count, Action onLanded)
    {
        for (int i = 0; i < count; i++)
        {
            StartCoroutine(FlyIcon(from, target, sprite, i * m_SpawnInterval, onLanded));
        }
    }

    private IEnumerator FlyIcon(Transform from, RectTransform target, Sprite sprite, float delay, Action onLanded)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        GameObject icon = new GameObject("CurrencyIcon");
        icon.AddComponent<Image>().sprite = sprite;
        icon.transform.SetParent(target, false);
        icon.transform.position = from.position;
        m_Icons.Add(icon);

        float elapsed = 0f;
        Vector3 start = from.position;
        while (elapsed < m_FlightTime)
        {
            elapsed += Time.deltaTime;
            icon.transform.position = Vector3.Lerp(start, target.position, Mathf.Clamp01(elapsed / m_FlightTime));
            yield return null;
        }

        m_Icons.Remove(icon);
        Destroy(icon);

        if (onLanded != null)
        {
            onLanded();
        }
    }

    /// <summary>
    /// Removes every icon still in flight; their callbacks are not called.
    /// </summary>
    public void PurgeIcons()
    {
        StopAllCoroutines();
        foreach (GameObject icon in m_Icons)
        {
            Destroy(icon);
        }
        m_Icons.Clear();
    }
}
