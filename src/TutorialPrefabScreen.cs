/*
 * The full-screen tutorial canvas that shows one story prefab at a time (the intro's picture
 * screens). Setup replaces the shown prefab; UnloadTextures drops it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPrefabScreen : MonoBehaviour
{
    [SerializeField] private Transform m_PrefabParent;

    private GameObject m_Current;

    /// <summary>
    /// Loads the prefab named like its asset bundle, scales it, and fills its Text components in
    /// hierarchy order with the localized texts. prefabTimescale is the speed of the prefab's own
    /// animation, which this stand-in does not play.
    /// </summary>
    public void Setup(string prefab, float prefabScale, List<string> texts, float prefabTimescale)
    {
        UnloadTextures();
        GameObject asset = DMBundleUtil.LoadAsset<GameObject>(prefab);
        if (asset == null)
        {
            Debug.LogError("TutorialPrefabScreen.Setup: prefab not found: " + prefab);
            return;
        }
        m_Current = Instantiate(asset, m_PrefabParent != null ? m_PrefabParent : transform, false);
        m_Current.transform.localScale = Vector3.one * prefabScale;
        if (texts != null)
        {
            Text[] labels = m_Current.GetComponentsInChildren<Text>();
            for (int i = 0; i < texts.Count && i < labels.Length; i++)
            {
                LocUtil.LocalizeAndAssignText(labels[i], texts[i]);
            }
        }
    }

    public void UnloadTextures()
    {
        if (m_Current != null)
        {
            Destroy(m_Current);
            m_Current = null;
        }
    }
}
